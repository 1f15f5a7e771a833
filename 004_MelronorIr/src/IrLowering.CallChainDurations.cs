/*
 * Estimates how many milliseconds a work takes by combining its own duration, its sensing time and
 * the longest chain through its call bindings. dlo is the per-work entry point. It builds an index
 * map and a successor map from each call's predecessor indices, then asks dln for the longest
 * duration starting at every call. dln walks successors recursively and uses dlm for resolved
 * sensing timing and dlp for the action time between calls. dlq searches forward through works
 * toward an observed work and totals the longest path that reaches it. Every addition is done in
 * long and capped at int.MaxValue, and dlm's timing and dlo's virtual and sensing terms apply only
 * when the language version is "ds2/v2".
 */
using System;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class IrLowering
{
    /// <summary>
    /// Returns a pair that dln uses as an extra lower bound (first item) and an added amount
    /// (second item). It yields (0, 0) whenever the call cannot be resolved, so the caller's max
    /// and sum are left unchanged.
    /// </summary>
    internal static Tuple<int, int> dlm(SdfDocument sdf, string sysName, string flowName, string ownerUid, CallBindingDecl cb)
    {
        if (!string.Equals(sdf.LanguageVersion, "ds2/v2"))
        {
            return Tuple.Create(0, 0);
        }

        // The "root" flow is passed as no flow at all (null is F# None); any other name is passed
        // as Some.
        FSharpOption<string> flowOpt = string.Equals(flowName, "root") ? (FSharpOption<string>)null : FSharpOption<string>.Some(flowName);
        var resolved = CoreEngine.resolveWorkCallReference(sdf, sysName, flowOpt, ownerUid, cb.CallIndex, cb.TargetRef);
        return resolved.IsError ? Tuple.Create(0, 0) : callSensingDurations(sdf, cb, resolved, null);
    }

    internal static int dln(
        SdfDocument sdf,
        FSharpSet<string> visitedApis,
        string sysName,
        string flowName,
        WorkDecl w,
        FSharpMap<int, CallBindingDecl> byIdx,
        FSharpMap<int, FSharpList<int>> succMap,
        FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid,
        FSharpSet<int> visitedIdx,
        int cIdx)
    {
        // visitedIdx holds only the indices on the current path, because each branch extends its
        // own immutable copy. A cycle therefore ends with 0, while a call reached through two
        // different branches is counted in each of them.
        if (SetModule.Contains(cIdx, visitedIdx))
        {
            return 0;
        }

        var callOpt = MapModule.TryFind(cIdx, byIdx);
        if (callOpt == null)
        {
            return 0;
        }

        CallBindingDecl cb = callOpt.Value;
        int callDuration = resolveCallTicks(sdf, incomingCallVirtualPolicyByTargetUid, visitedApis, sysName, flowName, w.Uid, cb.CallIndex, cb.TargetRef);
        int pulseDuration = cb.ActionOpt != null && cb.ActionOpt.Value is ActionPolicy.ActionPulse ap && ap.durationMs > 0 ? ap.durationMs : 0;
        Tuple<int, int> resolvedTiming = dlm(sdf, sysName, flowName, w.Uid, cb);
        // The own duration takes the largest of the call, pulse and resolved times and then adds
        // the resolved extra. For example, call 100, pulse 300 and resolved (200, 50) give
        // max(100, 300, 200) + 50 = 350.
        int ownDuration = (int)Math.Min((long)Math.Max(Math.Max(callDuration, pulseDuration), resolvedTiming.Item1) + (long)resolvedTiming.Item2, 2147483647L);

        var successorsOpt = MapModule.TryFind(cIdx, succMap);
        FSharpList<int> successors = successorsOpt == null ? FSharpList<int>.Empty : successorsOpt.Value;

        // Action time counts only when a call hands off to successors, so the last call in a chain
        // adds none.
        int actionDuration = successors.IsEmpty ? 0 : dlp(sdf, incomingCallVirtualPolicyByTargetUid, sysName, flowName, w.Uid, cb.CallIndex, cb.TargetRef, cb.ActionOpt);

        int successorDuration = 0;
        if (!successors.IsEmpty)
        {
            FSharpSet<int> nextVisited = visitedIdx.Add(cIdx);
            var successorDurations = ListModule.Map(
                FuncConvert.FromFunc((int succ) => dln(sdf, visitedApis, sysName, flowName, w, byIdx, succMap, incomingCallVirtualPolicyByTargetUid, nextVisited, succ)),
                successors);
            // Successors run as parallel branches, so only the longest branch is added.
            successorDuration = ListModule.Max(successorDurations);
        }

        return (int)Math.Min((long)ownDuration + (long)actionDuration + successorDuration, 2147483647L);
    }

    internal static int dlo(SdfDocument sdf, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid, FSharpSet<string> visitedApis, string sysName, string flowName, WorkDecl w)
    {
        int baseDuration = dlg(w);
        if (string.Equals(sdf.LanguageVersion, "ds2/v2"))
        {
            var incomingOpt = MapModule.TryFind(w.Uid, incomingCallVirtualPolicyByTargetUid.contents);
            // An incoming virtual policy recorded for this work's Uid overrides the work's own
            // Sensing, but only for the virtual term.
            SensingPolicy effectiveSensing = incomingOpt == null ? w.Sensing : incomingOpt.Value;
            int virtualDuration = 0;
            if (effectiveSensing is SensingPolicy.SensingVirtual sensingVirtual)
            {
                // A virtual policy without its own duration falls back to the work's DurationMs.
                // Zero or negative values count as 0, so the base duration is never lowered.
                int duration = sensingVirtual.durationMsOpt == null ? w.DurationMs : sensingVirtual.durationMsOpt.Value;
                virtualDuration = duration > 0 ? duration : 0;
            }
            baseDuration = Math.Max(baseDuration, virtualDuration);
        }

        int withSensing;
        if (!string.Equals(sdf.LanguageVersion, "ds2/v2"))
        {
            withSensing = baseDuration;
        }
        else
        {
            int sensingDuration;
            // Sensing time is added only when the parsed IoSpecs have at least one input. This
            // step reads w.Sensing directly, not the incoming override.
            if (StructuredIoSpec.parseSpecs(w.IoSpecs).Inputs.TailOrNull == null)
            {
                sensingDuration = 0;
            }
            else
            {
                SensingPolicy v = w.Sensing;
                switch (v)
                {
                    case SensingPolicy.SensingNormal sensingNormal:
                        {
                            if (sensingNormal.durationMsOpt != null)
                            {
                                FSharpOption<int> durationOpt = sensingNormal.durationMsOpt;
                                if (durationOpt.Value > 0)
                                {
                                    sensingDuration = durationOpt.Value;
                                    break;
                                }
                            }
                            sensingDuration = 0;
                            break;
                        }
                    case SensingPolicy.SensingPulse sensingPulse:
                        {
                            if (sensingPulse.durationMs > 0)
                            {
                                sensingDuration = sensingPulse.durationMs;
                                break;
                            }

                            sensingDuration = 0;
                            break;
                        }
                    case SensingPolicy.SensingLatch sensingLatch:
                        {
                            if (sensingLatch.durationMs > 0)
                            {
                                sensingDuration = sensingLatch.durationMs;
                                break;
                            }

                            sensingDuration = 0;
                            break;
                        }
                    default:
                        sensingDuration = 0;
                        break;
                }
            }
            // Base and sensing times run one after the other, so they are summed, e.g. 500 + 200 =
            // 700.
            withSensing = (int)Math.Min((long)baseDuration + (long)sensingDuration, 2147483647L);
        }

        int callsDuration;
        if (w.CallBindings.TailOrNull == null)
        {
            callsDuration = 0;
        }
        else
        {
            // Built with F# Map.ofList, so if two bindings share a CallIndex, the later one
            // replaces the earlier.
            var byIdx = MapModule.OfList(ListModule.Map(
                FuncConvert.FromFunc((CallBindingDecl cb) => Tuple.Create(cb.CallIndex, cb)),
                w.CallBindings));
            // Each predecessor index p of a call c becomes an edge (p, c), grouped by p. For
            // example, call 2 with predecessors [1] and call 3 with predecessors [1] give {1: [2,
            // 3]}.
            var succMap = MapModule.OfList(ListModule.Map(
                FuncConvert.FromFunc((Tuple<int, FSharpList<Tuple<int, int>>> group) =>
                    Tuple.Create(group.Item1, ListModule.Map(FuncConvert.FromFunc((Tuple<int, int> edge) => edge.Item2), group.Item2))),
                ListModule.GroupBy(
                    FuncConvert.FromFunc((Tuple<int, int> edge) => edge.Item1),
                    ListModule.Collect(
                        FuncConvert.FromFunc((CallBindingDecl cb) => ListModule.Map(FuncConvert.FromFunc((int id) => Tuple.Create(id, cb.CallIndex)), cb.PredecessorCallIndices)),
                        w.CallBindings))));
            // Every call is tried as a start with an empty path set, and the longest result wins.
            var callDurations = ListModule.Map(
                FuncConvert.FromFunc((CallBindingDecl cb) => dln(sdf, visitedApis, sysName, flowName, w, byIdx, succMap, incomingCallVirtualPolicyByTargetUid, SetModule.Empty<int>(), cb.CallIndex)),
                w.CallBindings);
            callsDuration = ListModule.Max(callDurations);
        }

        // Call chains overlap the work's own timed part, so the larger value is kept instead of
        // the sum.
        return Math.Max(withSensing, callsDuration);
    }

    internal static int dlp(SdfDocument sdf, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid, string sysName, string flowName, string ownerUid, int callIndex, string apiRef, FSharpOption<ActionPolicy> callActionOpt)
    {
        var x = CoreEngine.resolveWorkCallReference(sdf, sysName, string.Equals(flowName, "root") ? (FSharpOption<string>)null : FSharpOption<string>.Some(flowName), ownerUid, callIndex, apiRef);
        // On a resolved reference the call's own action wins and the target's action is the
        // fallback; if rvelteria fails, only the call's own action counts.
        return x switch
        {
            { IsOk: true } x2 => actionDurationMs(Operators.DefaultArg(callActionOpt, x2.ResultValue.Item3.Action)),
            _ => callActionOpt == null ? 0 : actionDurationMs(callActionOpt.Value)
        };
    }

    /// <summary>
    /// Returns None when curName was already seen on this path, is not a known work, or has no
    /// forward path to the observed work. Otherwise it returns the longest total along a path that
    /// ends at it.
    /// </summary>
    internal static FSharpOption<int> dlq(SdfDocument sdf, SystemDecl targetSystem, FSharpSet<string> nextVisited, string tFlowName, WorkDecl obsWork, FSharpMap<string, WorkDecl> workByName, FSharpMap<string, FSharpList<string>> forwardAdj, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid, FSharpSet<string> seen, string curName)
    {
        if (SetModule.Contains(curName, seen))
        {
            return null;
        }

        var curWorkOpt = MapModule.TryFind(curName, workByName);
        if (curWorkOpt == null)
        {
            return null;
        }

        WorkDecl curWork = curWorkOpt.Value;
        int workDuration = dlo(sdf, incomingCallVirtualPolicyByTargetUid, nextVisited, targetSystem.Name, tFlowName, curWork);
        // The observed work matches by Uid or by name. Its own duration ends the path, and its
        // action time is not included.
        if (string.Equals(curWork.Uid, obsWork.Uid) || string.Equals(curName, obsWork.Name))
        {
            return FSharpOption<int>.Some(workDuration);
        }

        int actionDuration = actionDurationMs(curWork.Action);
        var nextNamesOpt = MapModule.TryFind(curName, forwardAdj);
        FSharpList<string> nextNames = nextNamesOpt == null ? FSharpList<string>.Empty : nextNamesOpt.Value;

        FSharpSet<string> nextSeen = seen.Add(curName);
        // Choose drops branches that return None, so dead ends and cycles never contribute to the
        // maximum.
        FSharpList<int> pathDurations = ListModule.Choose(
            FuncConvert.FromFunc((string nextName) => dlq(sdf, targetSystem, nextVisited, tFlowName, obsWork, workByName, forwardAdj, incomingCallVirtualPolicyByTargetUid, nextSeen, nextName)),
            nextNames);
        if (pathDurations.TailOrNull == null)
        {
            return null;
        }

        long ownDuration = (long)workDuration + (long)actionDuration;
        // Each intermediate work adds its duration and its action time to the best reachable
        // branch, e.g. 100 + 20 + 300 = 420.
        return FSharpOption<int>.Some((int)Math.Min(ownDuration + ListModule.Max(pathDurations), 2147483647L));
    }
}
