/*
 * Wraps the per-work steps that build a WorkIndex as F# function objects, each capturing only the
 * tables it reads: the project IR, the id-to-work map, and shared mutable dictionaries. Id-keyed
 * steps look up the work in byId and pair the id with a derived value: resolved call specs,
 * effective action policy, incoming calls with a mixed-policy flag, an instant-completion flag, or
 * own-sensor settings. WorkHeightCalculator fills a shared height memo, and the height projectors
 * index that same dictionary directly, so heights must be computed for every projected work first
 * or the lookup throws. WorkIndex itself only stores the finished tables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    internal sealed partial class WorkIndex
    {
        /// <summary>
        /// Keeps all public and non-public fields and properties of WorkIndex from being trimmed;
        /// ToString formats the index with %+A, which reads those members by reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkIndex))]
        internal WorkIndex(FSharpList<string> order, FSharpMap<string, IrWork> byId, FSharpList<IrWork> byUid, FSharpMap<string, int> uidRank, FSharpMap<string, bool> allFalse, FSharpMap<string, bool> allTrue, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, FSharpMap<string, Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>> incomingV2CallsByWork, FSharpMap<string, ActionPolicy> effectiveWorkPolicyByWork, FSharpList<IrWork> bottomUpWorks, FSharpList<IrWork> topDownWorks, FSharpList<Tuple<int, FSharpList<IrWork>>> topDownStrata, FSharpList<Tuple<string, string>> rangeApiPairs, FSharpMap<string, bool> forbidsInstantByWork, FSharpMap<string, FSharpOption<Tuple<byte, byte, int, bool, bool>>> workOwnSensorByWork, FSharpMap<string, FSharpList<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>> incomingObsCallSensorsByWork, Dictionary<string, int> watchdogMsByWork, Dictionary<string, int> closedDurationMsByWork, Dictionary<string, bool> hasOwnSensorByWork, FSharpMap<string, string> productCommandWorks, FSharpMap<string, int> productCommandSpecs, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<string, FSharpList<string>> forkPeersBySink, FSharpMap<string, int> flowExitSpecs, FSharpList<IrScalarField> joinMatchFields, Lazy<bool> hasTokenFieldsLazy, Lazy<FSharpList<ForkWriteTrack>> forkWriteTracksLazy, Dictionary<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWork, FSharpList<Tuple<Tuple<string, string>, FSharpList<IrWork>>> nonOriginWorksByFlow, Dictionary<string, bool> isNextScanRearmStubByWork, bool hasOriginFlow, FSharpSet<string> originReachableIds, FSharpList<string> originSinkIds)
        {
            // Assignments only, with no validation or copying: the Dictionary and Lazy arguments
            // are held by reference, so the index sees any later mutation of those dictionaries,
            // and the lazies are not forced until first accessed.
            OrderIds = order;
            WorksById = byId;
            WorksByUid = byUid;
            UidRanks = uidRank;
            AllFalseFlags = allFalse;
            AllTrueFlags = allTrue;
            ResolvedCallsMap = resolvedCallsByWork;
            IncomingV2CallMap = incomingV2CallsByWork;
            PolicyMap = effectiveWorkPolicyByWork;
            BottomUpList = bottomUpWorks;
            TopDownList = topDownWorks;
            TopDownStrataList = topDownStrata;
            RangeApiPairList = rangeApiPairs;
            ForbidsInstantMap = forbidsInstantByWork;
            OwnSensorMap = workOwnSensorByWork;
            IncomingSensorMap = incomingObsCallSensorsByWork;
            WatchdogMsMap = watchdogMsByWork;
            ClosedDurationMap = closedDurationMsByWork;
            OwnSensorFlags = hasOwnSensorByWork;
            ProductCommandMap = productCommandWorks;
            ProductCommandSpecMap = productCommandSpecs;
            ProductSinkSet = productSinkWorks;
            ProductScrapSet = productScrapWorks;
            ProductFlowSet = productFlows;
            ForkPeersMap = forkPeersBySink;
            FlowExitMap = flowExitSpecs;
            JoinFieldList = joinMatchFields;
            TokenFieldsCache = hasTokenFieldsLazy;
            ForkTracksCache = forkWriteTracksLazy;
            InterlocksMap = effectiveInterlocksByWork;
            NonOriginFlowList = nonOriginWorksByFlow;
            RearmStubFlags = isNextScanRearmStubByWork;
            OriginFlowFlag = hasOriginFlow;
            OriginIdSet = originReachableIds;
            OriginSinkList = originSinkIds;
        }

        public override string ToString()
        {
            // Renders the whole index as F# structured text, so every map and list it holds is
            // printed, and the output can be very large for big projects.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<WorkIndex, string>, Unit, string, string>("%+A")).Invoke(this);
        }
    }

    /// <summary>
    /// Stateless projection from a work to its Id, usable wherever a key selector over works is
    /// needed.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector3 : FSharpFunc<IrWork, string>
    {
        [DebuggerNonUserCode]
        internal WorkIdSelector3()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        /// <summary>
        /// One shared instance is enough because the function has no captured state.
        /// </summary>
        internal static readonly RuntimeEngine.WorkIdSelector3 Instance = new RuntimeEngine.WorkIdSelector3();
    }

    /// <summary>
    /// Projects a work to an (Id, work) pair, the entry shape for building an id-keyed map of
    /// works.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdPairer : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        [DebuggerNonUserCode]
        internal WorkIdPairer()
        {
        }

        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }

        internal static readonly RuntimeEngine.WorkIdPairer Instance = new RuntimeEngine.WorkIdPairer();
    }

    /// <summary>
    /// Ignores everything but the id and always pairs it with false, giving entries for a map where
    /// every work starts out false.
    /// </summary>
    [Serializable]
    internal sealed class WorkFlagPairer : FSharpFunc<string, Tuple<string, bool>>
    {
        [DebuggerNonUserCode]
        internal WorkFlagPairer()
        {
        }

        public override Tuple<string, bool> Invoke(string wid)
        {
            return new Tuple<string, bool>(wid, false);
        }

        internal static readonly RuntimeEngine.WorkFlagPairer Instance = new RuntimeEngine.WorkFlagPairer();
    }

    /// <summary>
    /// Captures the IR and byId; Invoke fails with the map's missing-key exception if the id is not
    /// in byId. In each resolved (spec, string, int list) entry, the string is treated as the
    /// calling work's id by the observe selectors below.
    /// </summary>
    [Serializable]
    internal sealed class CallSpecResolver : FSharpFunc<string, Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>>
    {
        public ControlProjectIr ir;

        public FSharpMap<string, IrWork> byId;

        [DebuggerNonUserCode]
        internal CallSpecResolver(ControlProjectIr ir, FSharpMap<string, IrWork> byId)
        {
            this.ir = ir;
            this.byId = byId;
        }

        public override Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> Invoke(string wid)
        {
            return new Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>(wid, CodegenEngine.resolveCallSpecs(ir, byId[wid]));
        }
    }

    /// <summary>
    /// Turns one incoming call into a label for its effective policy, so calls can be compared by
    /// label rather than by policy value. The captured work supplies the fallback policy.
    /// </summary>
    [Serializable]
    internal sealed class CallPolicyLabeler : FSharpFunc<Tuple<string, int, IrCallSpec>, string>
    {
        public IrWork wIr;

        [DebuggerNonUserCode]
        internal CallPolicyLabeler(IrWork wIr)
        {
            this.wIr = wIr;
        }

        public override string Invoke(Tuple<string, int, IrCallSpec> tupledArg)
        {
            // Only the call spec takes part in the label; the first two tuple items are read and
            // discarded.
            _ = tupledArg.Item1;
            _ = tupledArg.Item2;
            IrCallSpec irCallSpec = tupledArg.Item3;
            // The call's own ActionOpt wins; the work's policy is used only when the call has
            // none.
            ActionPolicy actionPolicy = Operators.DefaultArg<ActionPolicy>(irCallSpec.ActionOpt, wIr.ActionPolicy);
            ActionPolicy policy = actionPolicy;
            if (!(policy is ActionPolicy.ActionPulse actionPulse))
            {
                if (!(policy is ActionPolicy.ActionNormal actionNormal))
                {
                    // Any policy that is neither pulse nor normal falls through to LATCH.
                    return "LATCH";
                }

                FSharpOption<int> durationMsOpt = actionNormal.durationMsOpt;
                if (durationMsOpt == null)
                {
                    return "NORMAL";
                }

                int value = durationMsOpt.Value;
                // A normal policy with no duration or a non-positive one labels as plain NORMAL,
                // the same label as a zero-length pulse; e.g. ActionNormal(Some 0) and ActionPulse
                // 0 both give NORMAL and do not count as different.
                if (value <= 0)
                {
                    return "NORMAL";
                }

                int durationMs = value;
                // A positive normal duration is labelled by its value, e.g. 250 gives TAIL:250.
                return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string>("TAIL:%d")).Invoke(durationMs);
            }

            // A pulse of zero or negative length is treated as NORMAL rather than PULSE:0.
            if (actionPulse.durationMs <= 0)
            {
                return "NORMAL";
            }

            int durationMs2 = actionPulse.durationMs;
            return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string>("PULSE:%d")).Invoke(durationMs2);
        }
    }

    /// <summary>
    /// For each work id, yields the calls targeting that work together with a flag that is true
    /// when those calls disagree on effective policy. incomingBucket must already be filled before
    /// the first Invoke.
    /// </summary>
    [Serializable]
    internal sealed class IncomingCallsCollector : FSharpFunc<string, Tuple<string, Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>>>
    {
        public ControlProjectIr ir;

        public FSharpMap<string, IrWork> byId;

        public Dictionary<string, List<Tuple<string, int, IrCallSpec>>> incomingBucket;

        [DebuggerNonUserCode]
        internal IncomingCallsCollector(ControlProjectIr ir, FSharpMap<string, IrWork> byId, Dictionary<string, List<Tuple<string, int, IrCallSpec>>> incomingBucket)
        {
            this.ir = ir;
            this.byId = byId;
            this.incomingBucket = incomingBucket;
        }

        public override Tuple<string, Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>> Invoke(string wid)
        {
            IrWork work = byId[wid];
            Tuple<string, Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>> result;
            bool flag;
            // Incoming calls are collected only under the ds2/v2 language version and only for
            // works whose own policy is exactly ActionNormal with no duration. Any other version,
            // or any other policy, takes the empty branch.
            if (string.Equals(ir.LanguageVersion, "ds2/v2"))
            {
                // Structural equality: ActionNormal(Some 100) differs from ActionNormal(None), so
                // a work with a normal duration gets no incoming list.
                flag = !LanguagePrimitives.GenericEqualityComparer.Equals(work.ActionPolicy, ActionPolicy.NewActionNormal((FSharpOption<int>)null));
            }
            else
            {
                flag = true;
            }

            if (flag)
            {
                // Skipped works get an empty list and false, never a conflict.
                result = new Tuple<string, Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>>(wid, new Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>(FSharpList<Tuple<string, int, IrCallSpec>>.Empty, false));
            }
            else
            {
                List<Tuple<string, int, IrCallSpec>> obj;
                FSharpList<Tuple<string, int, IrCallSpec>> fSharpList;
                FSharpList<Tuple<string, int, IrCallSpec>> item;
                // A work no call targets has no bucket entry and gets an empty list instead of an
                // exception.
                if (incomingBucket.TryGetValue(wid, out obj))
                {
                    // Copies the bucket into an immutable list, so later additions to the bucket
                    // do not change the result.
                    item = SeqModule.ToList(obj);
                }
                else
                {
                    item = FSharpList<Tuple<string, int, IrCallSpec>>.Empty;
                }

                fSharpList = item;
                bool flag2;
                // Zero or one incoming call cannot disagree with itself, so the labelling is
                // skipped.
                if (fSharpList.Length <= 1)
                {
                    flag2 = false;
                }
                else
                {
                    // Counts distinct labels; for example, calls labelled PULSE:100 and NORMAL
                    // give two labels and the flag is true, while two PULSE:100 calls give one
                    // label and false. Calls without their own ActionOpt fall back to this work's
                    // ActionNormal(None), which labels as NORMAL.
                    FSharpList<string> source = ListModule.Distinct(ListModule.Map(new CallPolicyLabeler(work), fSharpList));
                    flag2 = source.Length > 1;
                }

                result = new Tuple<string, Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>>(wid, new Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>(fSharpList, flag2));
            }

            return result;
        }
    }

    /// <summary>
    /// Pairs each work id with the policy CodegenEngine computes for it from the whole IR, not just
    /// the work's own ActionPolicy field.
    /// </summary>
    [Serializable]
    internal sealed class WorkPolicyResolver : FSharpFunc<string, Tuple<string, ActionPolicy>>
    {
        public ControlProjectIr ir;

        public FSharpMap<string, IrWork> byId;

        [DebuggerNonUserCode]
        internal WorkPolicyResolver(ControlProjectIr ir, FSharpMap<string, IrWork> byId)
        {
            this.ir = ir;
            this.byId = byId;
        }

        public override Tuple<string, ActionPolicy> Invoke(string wid)
        {
            return new Tuple<string, ActionPolicy>(wid, CodegenEngine.effectiveWorkActionPolicy(ir, byId[wid]));
        }
    }

    /// <summary>
    /// Adapts ComputeWorkHeight to a function of the id alone by capturing the maps and the two
    /// shared collections; repeated calls reuse results stored in heightMemo.
    /// </summary>
    [Serializable]
    internal sealed class WorkHeightCalculator : FSharpFunc<string, int>
    {
        public FSharpMap<string, IrWork> byId;

        public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;

        /// <summary>
        /// Same dictionary instance the height projectors read; results written here are what they
        /// see.
        /// </summary>
        public Dictionary<string, int> heightMemo;

        /// <summary>
        /// Passed unchanged to each ComputeWorkHeight call together with the memo, so one instance
        /// persists across all invocations.
        /// </summary>
        public HashSet<string> heightVisiting;

        [DebuggerNonUserCode]
        internal WorkHeightCalculator(FSharpMap<string, IrWork> byId, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, Dictionary<string, int> heightMemo, HashSet<string> heightVisiting)
        {
            this.byId = byId;
            this.resolvedCallsByWork = resolvedCallsByWork;
            this.heightMemo = heightMemo;
            this.heightVisiting = heightVisiting;
        }

        public override int Invoke(string wid)
        {
            return RuntimeEngine.ComputeWorkHeight(byId, resolvedCallsByWork, heightMemo, heightVisiting, wid);
        }
    }

    /// <summary>
    /// Gives the two endpoints of a resolved call as a two-item list: the calling work, then the
    /// observed work when it exists in byId, else the calling work again.
    /// </summary>
    [Serializable]
    internal sealed class CallEndpointResolver : FSharpFunc<Tuple<IrCallSpec, string, FSharpList<int>>, FSharpList<string>>
    {
        public FSharpMap<string, IrWork> byId;

        [DebuggerNonUserCode]
        internal CallEndpointResolver(FSharpMap<string, IrWork> byId)
        {
            this.byId = byId;
        }

        public override FSharpList<string> Invoke(Tuple<IrCallSpec, string, FSharpList<int>> tupledArg)
        {
            IrCallSpec irCallSpec = tupledArg.Item1;
            string item = tupledArg.Item2;
            _ = tupledArg.Item3;
            FSharpOption<string> fSharpOption = irCallSpec.ObserveWorkIdOpt;
            // An observe id that names no known work is treated as absent; e.g. a call from A
            // observing Z with Z missing yields [A; A], and one observing a known B yields [A; B].
            FSharpOption<string> fSharpOption2 = ((fSharpOption != null && MapModule.ContainsKey(fSharpOption.Value, byId)) ? FSharpOption<string>.Some(fSharpOption.Value) : null);
            string item2;
            if (!(fSharpOption2 != null))
            {
                item2 = item;
            }
            else
            {
                item2 = fSharpOption2.Value;
            }

            string item3 = item2;
            return FSharpList<string>.Cons(item, FSharpList<string>.Cons(item3, FSharpList<string>.Empty));
        }
    }

    /// <summary>
    /// Sort key with ascending height, ties broken by Uid and then Id, so equal-height works still
    /// come out in a fixed order. Throws if the work's height is not yet in the memo.
    /// </summary>
    [Serializable]
    internal sealed class HeightKeyProjector : FSharpFunc<IrWork, Tuple<int, string, string>>
    {
        public Dictionary<string, int> heightMemo;

        [DebuggerNonUserCode]
        internal HeightKeyProjector(Dictionary<string, int> heightMemo)
        {
            this.heightMemo = heightMemo;
        }

        public override Tuple<int, string, string> Invoke(IrWork w)
        {
            return new Tuple<int, string, string>(heightMemo[w.Id], w.Uid, w.Id);
        }
    }

    /// <summary>
    /// Negating the height sorts the tallest works first while ties still break by ascending Uid
    /// and Id; heights 2 and 0 give keys −2 and 0, so the height-2 work leads.
    /// </summary>
    [Serializable]
    internal sealed class NegatedHeightKeyProjector : FSharpFunc<IrWork, Tuple<int, string, string>>
    {
        public Dictionary<string, int> heightMemo;

        [DebuggerNonUserCode]
        internal NegatedHeightKeyProjector(Dictionary<string, int> heightMemo)
        {
            this.heightMemo = heightMemo;
        }

        public override Tuple<int, string, string> Invoke(IrWork w)
        {
            return new Tuple<int, string, string>(-heightMemo[w.Id], w.Uid, w.Id);
        }
    }

    /// <summary>
    /// Plain height lookup for one work, for grouping or comparing by height alone; the memo must
    /// already contain the work.
    /// </summary>
    [Serializable]
    internal sealed class WorkHeightSelector : FSharpFunc<IrWork, int>
    {
        public Dictionary<string, int> heightMemo;

        [DebuggerNonUserCode]
        internal WorkHeightSelector(Dictionary<string, int> heightMemo)
        {
            this.heightMemo = heightMemo;
        }

        public override int Invoke(IrWork w)
        {
            return heightMemo[w.Id];
        }
    }

    /// <summary>
    /// Yields a (caller, observed) pair only when the call observes a work other than its caller
    /// that exists in byId. Self-observation and unknown ids yield None, unlike
    /// CallEndpointResolver, which falls back to the caller.
    /// </summary>
    [Serializable]
    internal sealed class ObserveTargetPairSelector : FSharpFunc<Tuple<IrCallSpec, string, FSharpList<int>>, FSharpOption<Tuple<string, string>>>
    {
        public FSharpMap<string, IrWork> byId;

        [DebuggerNonUserCode]
        internal ObserveTargetPairSelector(FSharpMap<string, IrWork> byId)
        {
            this.byId = byId;
        }

        public override FSharpOption<Tuple<string, string>> Invoke(Tuple<IrCallSpec, string, FSharpList<int>> tupledArg)
        {
            IrCallSpec callSpec = tupledArg.Item1;
            string sourceId = tupledArg.Item2;
            FSharpList<int> item = tupledArg.Item3;
            FSharpOption<string> fSharpOption = callSpec.ObserveWorkIdOpt;
            if (fSharpOption != null)
            {
                FSharpOption<string> fSharpOption2 = fSharpOption;
                string value = fSharpOption2.Value;
                if (!string.Equals(value, sourceId) && MapModule.ContainsKey(value, byId))
                {
                    value = fSharpOption2.Value;
                    return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(sourceId, value));
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Collects the observe pairs from all of one work's resolved calls. The work's id must be a
    /// key of resolvedCallsByWork or the lookup throws.
    /// </summary>
    [Serializable]
    internal sealed class WorkObserveTargetsSelector : FSharpFunc<IrWork, FSharpList<Tuple<string, string>>>
    {
        public FSharpMap<string, IrWork> byId;

        public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;

        [DebuggerNonUserCode]
        internal WorkObserveTargetsSelector(FSharpMap<string, IrWork> byId, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork)
        {
            this.byId = byId;
            this.resolvedCallsByWork = resolvedCallsByWork;
        }

        public override FSharpList<Tuple<string, string>> Invoke(IrWork w)
        {
            return ListModule.Choose(new ObserveTargetPairSelector(byId), resolvedCallsByWork[w.Id]);
        }
    }

    /// <summary>
    /// Pairs each work id with ClosedInitialGuard's verdict on whether that work may not complete
    /// instantly at the zero scan.
    /// </summary>
    [Serializable]
    internal sealed class ZeroScanInstantForbidder : FSharpFunc<string, Tuple<string, bool>>
    {
        public ControlProjectIr ir;

        public FSharpMap<string, IrWork> byId;

        [DebuggerNonUserCode]
        internal ZeroScanInstantForbidder(ControlProjectIr ir, FSharpMap<string, IrWork> byId)
        {
            this.ir = ir;
            this.byId = byId;
        }

        public override Tuple<string, bool> Invoke(string wid)
        {
            return new Tuple<string, bool>(wid, ClosedInitialGuard.workForbidsZeroScanInstantCompleteWithIr(ir, byId[wid]));
        }
    }

    /// <summary>
    /// Yields None for a work without its own sensor input. Otherwise it yields the three
    /// sensing-config values in their original order, then whether the raw input could be
    /// evaluated, then that raw value.
    /// </summary>
    [Serializable]
    internal sealed class SensorConfigProjector : FSharpFunc<string, Tuple<string, FSharpOption<Tuple<byte, byte, int, bool, bool>>>>
    {
        public ControlProjectIr ir;

        public FSharpMap<string, IrWork> byId;

        [DebuggerNonUserCode]
        internal SensorConfigProjector(ControlProjectIr ir, FSharpMap<string, IrWork> byId)
        {
            this.ir = ir;
            this.byId = byId;
        }

        public override Tuple<string, FSharpOption<Tuple<byte, byte, int, bool, bool>>> Invoke(string wid)
        {
            IrWork irWork = byId[wid];
            Tuple<string, FSharpOption<Tuple<byte, byte, int, bool, bool>>> result;
            if (!ClosedInitialGuard.workHasOwnSensorInput(irWork))
            {
                result = new Tuple<string, FSharpOption<Tuple<byte, byte, int, bool, bool>>>(wid, null);
            }
            else
            {
                // The config items are read out of order but stored back as Item1, Item2, Item3,
                // so the tuple keeps the config's own layout.
                ValueTuple<byte, byte, int> valueTuple = ClosedInitialGuard.workEffectiveSensingConfig(irWork);
                byte item = valueTuple.Item2;
                int item2 = valueTuple.Item3;
                byte item3 = valueTuple.Item1;
                FSharpOption<bool> fSharpOption = ClosedInitialGuard.evaluateWorkRawSensorInput(ir, irWork);
                bool flag;
                bool item4;
                // The fourth slot tells an evaluated false apart from an input that could not be
                // evaluated; both put false in the fifth slot.
                if (fSharpOption != null)
                {
                    FSharpOption<bool> fSharpOption2 = fSharpOption;
                    bool value = fSharpOption2.Value;
                    flag = true;
                    item4 = value;
                }
                else
                {
                    flag = false;
                    item4 = false;
                }

                result = new Tuple<string, FSharpOption<Tuple<byte, byte, int, bool, bool>>>(wid, FSharpOption<Tuple<byte, byte, int, bool, bool>>.Some(new Tuple<byte, byte, int, bool, bool>(item3, item, item2, flag, item4)));
            }

            return result;
        }
    }

    [Serializable]
    internal sealed partial class ObsCallSensorBucketHolder : FSharpFunc<string, Tuple<string, FSharpList<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>>>
    {
        /// <summary>
        /// Caller-filled buckets of sensor settings, keyed by the observed work's id; the 7-tuple's
        /// final optional bool is copied through as-is.
        /// </summary>
        public Dictionary<string, List<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>> obsCallSensorBuckets;
        /// <summary>A work's incoming observe-call sensor settings; none when no call observes it.</summary>
        public override Tuple<string, FSharpList<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>> Invoke(string wid)
        {
            // The bucket is copied into an immutable list when Invoke runs, so items added to the
            // bucket later are not reflected in a result already produced.
            return new Tuple<string, FSharpList<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>>(wid, obsCallSensorBuckets.TryGetValue(wid, out var bucket) ? SeqModule.ToList(bucket) : FSharpList<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>.Empty);
        }
    }
}
