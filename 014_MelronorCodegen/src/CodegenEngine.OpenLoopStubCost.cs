/*
 * Function objects nested in CodegenEngine, built as FSharpFunc subclasses so they can be handed
 * to ListModule, SetModule and MapModule operations. OpenLoopStubCost turns a call spec into a
 * watchdog time in milliseconds for a stub. A group of predicates tests mutexes, zone mutexes,
 * edge groups and endpoints against a set of work ids and a range set. CallSpecStubRebinder and
 * WorkCallBindingRebinder point call bindings at stub works looked up by a (system, api) key, and
 * the remaining classes project a work to its Id or wrap string functions. Each object gets its
 * captured values in its constructor, and no shown Invoke changes them.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    internal sealed partial class OpenLoopStubCost : FSharpFunc<IrCallSpec, int>
    {
        /// <summary>
        /// Captures the observed work, the entry work, an open-loop duration and a floor watchdog
        /// value for use in every later Invoke.
        /// </summary>
        internal OpenLoopStubCost(IrWork origObs, IrWork origEntry, int openLoopDurMs, int baseStubWd)
        {
            this.origObs = origObs;
            this.origEntry = origEntry;
            this.openLoopDurMs = openLoopDurMs;
            this.baseStubWd = baseStubWd;
        }

        /// <summary>
        /// Works out a watchdog time for one call spec from its sensing time, its drive time and
        /// the captured values, and never returns less than baseStubWd.
        /// </summary>
        public override int Invoke(IrCallSpec cb)
        {
            // The sensing time is 0 when there is no sensing policy. A virtual sensing policy with
            // no duration of its own takes the observed work's DurationMs. Any other policy
            // supplies its own DurationMs.
            int sensingMs;
            FSharpOption<SensingPolicy> sensing = cb.SensingOpt;
            if (sensing == null)
            {
                sensingMs = 0;
            }
            else if (sensing.Value is SensingPolicy.SensingVirtual virtualSensing && virtualSensing.durationMsOpt == null)
            {
                sensingMs = origObs.DurationMs;
            }
            else
            {
                sensingMs = sensing.Value.DurationMs;
            }

            // A pulse adds time only when the action is an ActionPulse with a positive duration.
            // No action, any other action kind, or a zero or negative pulse leaves it at 0.
            int pulseMs = 0;
            FSharpOption<ActionPolicy> action = cb.ActionOpt;
            if (action != null && action.Value is ActionPolicy.ActionPulse pulse && pulse.durationMs > 0)
            {
                pulseMs = pulse.durationMs;
            }

            // The drive time is the longest of the entry work's duration, the open-loop duration
            // and the pulse.
            int driveMs = Math.Max(Math.Max(origEntry.DurationMs, openLoopDurMs), pulseMs);
            // The sum is done in long so that doubling a large drive time cannot overflow int. It
            // is then clamped to 1000..int.MaxValue and raised to baseStubWd if it is lower.
            // Example: entry 400, open-loop 250, no pulse and sensing 100 gives 2*400+100+300 =
            // 1200, and a baseStubWd of 2000 returns 2000. A drive of 100 with no sensing gives
            // 500, which the clamp raises to 1000.
            return Math.Max(baseStubWd, (int)Math.Clamp(2L * driveMs + sensingMs + 300L, 1000L, (long)int.MaxValue));
        }
    }

    /// <summary>
    /// Maps a work to its Id, for use as a key or projection. Instance is a shared singleton.
    /// </summary>
    internal sealed class WorkIdSelector2 : FSharpFunc<IrWork, string>
    {
        internal static readonly WorkIdSelector2 Instance = new WorkIdSelector2();

        internal WorkIdSelector2()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }
    }

    /// <summary>
    /// True for edge groups flagged as transfers. Instance is a shared singleton.
    /// </summary>
    internal sealed class EdgeGroupIsTransferPredicate : FSharpFunc<IrEdgeGroup, bool>
    {
        internal static readonly EdgeGroupIsTransferPredicate Instance = new EdgeGroupIsTransferPredicate();

        internal EdgeGroupIsTransferPredicate()
        {
        }

        public override bool Invoke(IrEdgeGroup ed)
        {
            return ed.IsTransfer;
        }
    }

    /// <summary>
    /// Matches a mutex that pairs wid with another work that is in pWorkIdSet but not in rangeSet.
    /// </summary>
    internal sealed class MutexInRangeMatcher : FSharpFunc<IrMutex, bool>
    {
        public FSharpSet<string> pWorkIdSet;
        public FSharpSet<string> rangeSet;
        public string wid;

        internal MutexInRangeMatcher(FSharpSet<string> pWorkIdSet, FSharpSet<string> rangeSet, string wid)
        {
            this.pWorkIdSet = pWorkIdSet;
            this.rangeSet = rangeSet;
            this.wid = wid;
        }

        /// <summary>
        /// Both orientations are checked. Example: with wid "A", pWorkIdSet {A,B} and rangeSet {A},
        /// the mutex (A,B) matches on the first test and (B,A) on the second. Neither matches if B
        /// is in rangeSet or missing from pWorkIdSet.
        /// </summary>
        public override bool Invoke(IrMutex m)
        {
            if (string.Equals(m.Left, wid) && SetModule.Contains<string>(m.Right, pWorkIdSet) && !SetModule.Contains<string>(m.Right, rangeSet))
            {
                return true;
            }

            if (string.Equals(m.Right, wid) && SetModule.Contains<string>(m.Left, pWorkIdSet))
            {
                return !SetModule.Contains<string>(m.Left, rangeSet);
            }

            return false;
        }
    }

    /// <summary>
    /// Picks a member id that is not wid, is in pWorkIdSet and is not in rangeSet.
    /// ZoneMutexInRangeMatcher uses it to scan a zone's members.
    /// </summary>
    internal sealed class OtherWorkInSetPredicate : FSharpFunc<string, bool>
    {
        public FSharpSet<string> pWorkIdSet;
        public FSharpSet<string> rangeSet;
        public string wid;

        internal OtherWorkInSetPredicate(FSharpSet<string> pWorkIdSet, FSharpSet<string> rangeSet, string wid)
        {
            this.pWorkIdSet = pWorkIdSet;
            this.rangeSet = rangeSet;
            this.wid = wid;
        }

        public override bool Invoke(string m)
        {
            if (!string.Equals(m, wid) && SetModule.Contains<string>(m, pWorkIdSet))
            {
                return !SetModule.Contains<string>(m, rangeSet);
            }

            return false;
        }
    }

    internal sealed class ZoneMutexInRangeMatcher : FSharpFunc<IrZoneMutex, bool>
    {
        public FSharpSet<string> pWorkIdSet;
        public FSharpSet<string> rangeSet;
        public string wid;

        internal ZoneMutexInRangeMatcher(FSharpSet<string> pWorkIdSet, FSharpSet<string> rangeSet, string wid)
        {
            this.pWorkIdSet = pWorkIdSet;
            this.rangeSet = rangeSet;
            this.wid = wid;
        }

        /// <summary>
        /// A zone mutex matches only if ListContainsWorkIdAlt accepts wid against its members and
        /// some other member passes OtherWorkInSetPredicate. An empty member list therefore never
        /// matches, because Exists is false on an empty list.
        /// </summary>
        public override bool Invoke(IrZoneMutex zm)
        {
            if (ListContainsWorkIdAlt<string>(wid, wid, zm.Members))
            {
                return ListModule.Exists<string>(new OtherWorkInSetPredicate(pWorkIdSet, rangeSet, wid), zm.Members);
            }

            return false;
        }
    }

    /// <summary>
    /// True when HasEdgeBetweenWorks finds an edge in ir between rWid and the captured work's Id,
    /// with rWid passed first.
    /// </summary>
    internal sealed class ZoneRelatedPredicate : FSharpFunc<string, bool>
    {
        public ControlProjectIr ir;
        public IrWork tw;

        internal ZoneRelatedPredicate(ControlProjectIr ir, IrWork tw)
        {
            this.ir = ir;
            this.tw = tw;
        }

        public override bool Invoke(string rWid)
        {
            return HasEdgeBetweenWorks(ir, rWid, tw.Id);
        }
    }

    /// <summary>
    /// True when the endpoint's Ref equals the observed work's Id, compared ordinally.
    /// </summary>
    internal sealed class EndpointRefsWorkPredicate : FSharpFunc<EndpointItem, bool>
    {
        public IrWork origObs;

        internal EndpointRefsWorkPredicate(IrWork origObs)
        {
            this.origObs = origObs;
        }

        public override bool Invoke(EndpointItem t)
        {
            return string.Equals(t.Ref, origObs.Id);
        }
    }

    /// <summary>
    /// True when the endpoint refers to a work other than the observed one and that Ref is in
    /// rangeSet.
    /// </summary>
    internal sealed class EndpointOutsideRangePredicate : FSharpFunc<EndpointItem, bool>
    {
        public IrWork origObs;
        public FSharpSet<string> rangeSet;

        internal EndpointOutsideRangePredicate(IrWork origObs, FSharpSet<string> rangeSet)
        {
            this.origObs = origObs;
            this.rangeSet = rangeSet;
        }

        public override bool Invoke(EndpointItem s)
        {
            if (!string.Equals(s.Ref, origObs.Id))
            {
                return SetModule.Contains<string>(s.Ref, rangeSet);
            }

            return false;
        }
    }

    internal sealed class EdgeTargetsObsPredicate : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork origObs;
        public FSharpSet<string> rangeSet;

        internal EdgeTargetsObsPredicate(IrWork origObs, FSharpSet<string> rangeSet)
        {
            this.origObs = origObs;
            this.rangeSet = rangeSet;
        }

        /// <summary>
        /// Matches a reset edge that targets the observed work and has a source elsewhere in the
        /// range.
        /// </summary>
        public override bool Invoke(IrEdgeGroup ed)
        {
            // An edge counts as a reset if it is marked as an explicit reset, or if its op is
            // TokenReset and it is not a self cycle. A TokenReset that cycles on itself is not
            // counted.
            bool isReset = ed.IsExplicitReset
                || (ed.Op.Equals(CausalOp.TokenReset, LanguagePrimitives.GenericEqualityComparer) && !ed.IsSelfCycle);
            bool targetsObs = isReset && ListModule.Exists<EndpointItem>(new EndpointRefsWorkPredicate(origObs), ed.Targets);
            if (targetsObs)
            {
                // Only reached for reset edges into the observed work. The edge then needs at
                // least one source that is not the observed work and lies in rangeSet.
                return ListModule.Exists<EndpointItem>(new EndpointOutsideRangePredicate(origObs, rangeSet), ed.Sources);
            }

            return false;
        }
    }

    /// <summary>
    /// True for an endpoint whose Ref is not in rangeSet.
    /// </summary>
    internal sealed class EndpointNotInRangePredicate : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> rangeSet;

        internal EndpointNotInRangePredicate(FSharpSet<string> rangeSet)
        {
            this.rangeSet = rangeSet;
        }

        public override bool Invoke(EndpointItem t)
        {
            return !SetModule.Contains<string>(t.Ref, rangeSet);
        }
    }

    internal sealed class EdgeTargetsOutsideRangePredicate : FSharpFunc<IrEdgeGroup, bool>
    {
        public FSharpSet<string> rangeSet;

        internal EdgeTargetsOutsideRangePredicate(FSharpSet<string> rangeSet)
        {
            this.rangeSet = rangeSet;
        }

        /// <summary>
        /// True if any target lies outside rangeSet. An edge group with no targets returns false.
        /// </summary>
        public override bool Invoke(IrEdgeGroup ed)
        {
            return ListModule.Exists<EndpointItem>(new EndpointNotInRangePredicate(rangeSet), ed.Targets);
        }
    }

    /// <summary>
    /// True for every endpoint whose role is not ExitRole. Instance is a shared singleton.
    /// </summary>
    internal sealed class NonExitRolePredicate : FSharpFunc<EndpointItem, bool>
    {
        internal static readonly NonExitRolePredicate Instance = new NonExitRolePredicate();

        internal NonExitRolePredicate()
        {
        }

        public override bool Invoke(EndpointItem t)
        {
            return !t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    internal sealed class ApiBoundTargetPredicate : FSharpFunc<EndpointItem, bool>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> origWorksById;
        public FSharpSet<string> pWorkIdSet;
        public FSharpSet<string> apiBoundWorkIds;
        public IrWork origObs;
        public FSharpSet<string> rangeSet;

        internal ApiBoundTargetPredicate(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> pWorkIdSet, FSharpSet<string> apiBoundWorkIds, IrWork origObs, FSharpSet<string> rangeSet)
        {
            this.ir = ir;
            this.origWorksById = origWorksById;
            this.pWorkIdSet = pWorkIdSet;
            this.apiBoundWorkIds = apiBoundWorkIds;
            this.origObs = origObs;
            this.rangeSet = rangeSet;
        }

        /// <summary>
        /// Accepts a target only if it is in pWorkIdSet, outside rangeSet, present in
        /// origWorksById, and passes IsStandaloneWorkInRange with the same captured context. An id
        /// that is missing from the map is rejected rather than throwing.
        /// </summary>
        public override bool Invoke(EndpointItem t)
        {
            if (SetModule.Contains<string>(t.Ref, pWorkIdSet) && !SetModule.Contains<string>(t.Ref, rangeSet))
            {
                FSharpOption<IrWork> found = MapModule.TryFind<string, IrWork>(t.Ref, origWorksById);
                if (found == null)
                {
                    return false;
                }

                return IsStandaloneWorkInRange(ir, origWorksById, pWorkIdSet, apiBoundWorkIds, origObs, rangeSet, found.Value);
            }

            return false;
        }
    }

    internal sealed class TransferFromObsPredicate : FSharpFunc<IrEdgeGroup, bool>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> origWorksById;
        public FSharpSet<string> pWorkIdSet;
        public FSharpSet<string> apiBoundWorkIds;
        public IrWork origObs;
        public FSharpSet<string> rangeSet;

        internal TransferFromObsPredicate(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> pWorkIdSet, FSharpSet<string> apiBoundWorkIds, IrWork origObs, FSharpSet<string> rangeSet)
        {
            this.ir = ir;
            this.origWorksById = origWorksById;
            this.pWorkIdSet = pWorkIdSet;
            this.apiBoundWorkIds = apiBoundWorkIds;
            this.origObs = origObs;
            this.rangeSet = rangeSet;
        }

        /// <summary>
        /// Matches a transfer edge whose single source is the observed work. All of its non-exit
        /// targets must pass ApiBoundTargetPredicate.
        /// </summary>
        public override bool Invoke(IrEdgeGroup ed)
        {
            if (ed.IsTransfer && ed.Sources.Length == 1 && string.Equals(ed.Sources.Head.Ref, origObs.Id))
            {
                FSharpList<EndpointItem> nonExitTargets = ListModule.Filter<EndpointItem>(NonExitRolePredicate.Instance, ed.Targets);
                // This guard is needed because ForAll returns true on an empty list. Without it,
                // an edge whose targets are all exits would match.
                if (nonExitTargets.IsEmpty)
                {
                    return false;
                }

                return ListModule.ForAll<EndpointItem>(new ApiBoundTargetPredicate(ir, origWorksById, pWorkIdSet, apiBoundWorkIds, origObs, rangeSet), nonExitTargets);
            }

            return false;
        }
    }

    internal sealed class OtherWorkGuardPredicate : FSharpFunc<IrWork, bool>
    {
        public IrWork origEntry;

        internal OtherWorkGuardPredicate(IrWork origEntry)
        {
            this.origEntry = origEntry;
        }

        /// <summary>
        /// True for any work other than the entry work that has a When, SkipWhen or While
        /// expression. A null option here means the expression is absent.
        /// </summary>
        public override bool Invoke(IrWork pw)
        {
            if (!string.Equals(pw.Id, origEntry.Id))
            {
                return pw.WhenExpr != null || pw.SkipWhenExpr != null || pw.WhileExpr != null;
            }

            return false;
        }
    }

    /// <summary>
    /// Forwards its argument to the wrapped function unchanged.
    /// </summary>
    internal sealed class StringPipelineStageOne : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal StringPipelineStageOne(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies OuterFunc to the first argument and wraps the resulting function in a stage.
    /// Invoking the factory and then the stage gives the same result as OuterFunc applied to both
    /// arguments.
    /// </summary>
    internal sealed class StringPipelineFactoryOne : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        internal StringPipelineFactoryOne(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new StringPipelineStageOne(OuterFunc.Invoke(arg));
        }
    }

    /// <summary>
    /// Forwards its argument to the wrapped function unchanged.
    /// </summary>
    internal sealed class StringPipelineStageTwo : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal StringPipelineStageTwo(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Curried wrapper like StringPipelineFactoryOne, returning a StringPipelineStageTwo.
    /// </summary>
    internal sealed class StringPipelineFactoryTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        internal StringPipelineFactoryTwo(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new StringPipelineStageTwo(OuterFunc.Invoke(arg));
        }
    }

    /// <summary>
    /// Forwards its argument to the wrapped function unchanged.
    /// </summary>
    internal sealed class StringPipelineStageThree : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal StringPipelineStageThree(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Curried wrapper like StringPipelineFactoryOne, returning a StringPipelineStageThree.
    /// </summary>
    internal sealed class StringPipelineFactoryThree : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        internal StringPipelineFactoryThree(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new StringPipelineStageThree(OuterFunc.Invoke(arg));
        }
    }

    /// <summary>
    /// Redirects a call spec to a stub work when stubBySysApi has an entry for its (system, api)
    /// key. Tuple keys compare by value, so a newly built key finds an existing entry.
    /// </summary>
    internal sealed class CallSpecStubRebinder : FSharpFunc<IrCallSpec, IrCallSpec>
    {
        public Dictionary<Tuple<string, string>, IrWork> stubBySysApi;
        public FSharpMap<string, IrWork> origWorksById;

        internal CallSpecStubRebinder(Dictionary<Tuple<string, string>, IrWork> stubBySysApi, FSharpMap<string, IrWork> origWorksById)
        {
            this.stubBySysApi = stubBySysApi;
            this.origWorksById = origWorksById;
        }

        public override IrCallSpec Invoke(IrCallSpec cb)
        {
            FSharpOption<IrWork> target = MapModule.TryFind<string, IrWork>(cb.TargetWorkId, origWorksById);
            // The system part of the key is the target work's SystemInstanceId when that work is
            // in origWorksById and the value is not blank. Otherwise it is the call's
            // TargetSystemName.
            string systemKey = (target != null && !string.IsNullOrWhiteSpace(target.Value.SystemInstanceId))
                ? target.Value.SystemInstanceId
                : cb.TargetSystemName;
            // The api part of the key is the call's target api name when one is set, and otherwise
            // its TargetWorkId.
            string apiKey = cb.TargetApiNameOpt != null ? cb.TargetApiNameOpt.Value : cb.TargetWorkId;

            if (stubBySysApi.TryGetValue(new Tuple<string, string>(systemKey, apiKey), out IrWork stub))
            {
                // Copies every field except three. The target work id becomes the stub's Id, the
                // option after TargetApiNameOpt becomes None, and the next option holds the stub's
                // Id.
                return new IrCallSpec(cb.CallId, cb.CallIndex, cb.CallerWorkId, cb.RawTargetRef, stub.Id, cb.TargetSystemName, cb.TargetApiNameOpt, FSharpOption<string>.None, FSharpOption<string>.Some(stub.Id), cb.ExecutionUnsupportedReasons, cb.PredecessorCallIds, cb.PredecessorCallIndices, cb.ReuseCompleted, cb.WhenExpr, cb.WhileExpr, cb.Interlocks, cb.ActionOpt, cb.SensingOpt, cb.ContactOpt, cb.IoSpecs, cb.SensorInputAddressOpt, cb.ActuatorOutputAddressOpt);
            }

            // When no stub matches, the original call spec is returned as the same instance.
            return cb;
        }
    }

    internal sealed class WorkCallBindingRebinder : FSharpFunc<IrWork, IrWork>
    {
        public Dictionary<Tuple<string, string>, IrWork> stubBySysApi;
        public FSharpMap<string, IrWork> origWorksById;

        internal WorkCallBindingRebinder(Dictionary<Tuple<string, string>, IrWork> stubBySysApi, FSharpMap<string, IrWork> origWorksById)
        {
            this.stubBySysApi = stubBySysApi;
            this.origWorksById = origWorksById;
        }

        /// <summary>
        /// Rebuilds a work with each of its call bindings passed through CallSpecStubRebinder.
        /// Calls and every other field are copied unchanged.
        /// </summary>
        public override IrWork Invoke(IrWork w)
        {
            // A work with no call bindings is returned as the same instance, so no new IrWork is
            // built.
            if (w.CallBindings.IsEmpty)
            {
                return w;
            }

            return new IrWork(w.SourceName, w.Uid, w.Id, w.QualifiedId, w.DeclarationOrder, w.SystemName, w.SystemInstanceId, w.SystemKind, w.FlowName, w.IsOriginWork, w.InitialPhase, w.InitialFinished, w.DurationMs, w.SensingMs, w.ResolvedWatchdogMs, w.ActionPolicy, w.SensingPolicy, w.WhenExpr, w.SkipWhenExpr, w.WhileExpr, w.Interlocks, w.TokenOps, w.Calls, ListModule.Map<IrCallSpec, IrCallSpec>(new CallSpecStubRebinder(stubBySysApi, origWorksById), w.CallBindings), w.IoSpecs, w.MintedIds);
        }
    }

    /// <summary>
    /// Maps a work to its Id. Instance is a shared singleton.
    /// </summary>
    internal sealed class WorkIdProjection2 : FSharpFunc<IrWork, string>
    {
        internal static readonly WorkIdProjection2 Instance = new WorkIdProjection2();

        internal WorkIdProjection2()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }
    }

    /// <summary>
    /// Maps a work to its Id for use as a lookup key. Instance is a shared singleton.
    /// </summary>
    internal sealed class WorkIdLookupKey : FSharpFunc<IrWork, string>
    {
        internal static readonly WorkIdLookupKey Instance = new WorkIdLookupKey();

        internal WorkIdLookupKey()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }
    }

    /// <summary>
    /// Maps a work to its Id for use as a sort key, so works sort by ordinal string order of their
    /// Ids. Instance is a shared singleton.
    /// </summary>
    internal sealed class WorkIdSortKey : FSharpFunc<IrWork, string>
    {
        internal static readonly WorkIdSortKey Instance = new WorkIdSortKey();

        internal WorkIdSortKey()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }
    }
}
