/*
 * Builds one 3D display frame per scan from a ScanSnapshot: a joint state for each work, a pose
 * for each system group and a token entry for each work that holds a token root. Device poses move
 * along a smoothstep curve between scans. Their state lives in a shared devState dictionary that
 * each pose build reads and then overwrites, so frames must be built one at a time in scan order.
 * The rest of the file is small F# closure classes: work filters that test flow-name prefixes,
 * self-checks that run a few scans and test mutex and gate behaviour, and curried string-function
 * wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;

#nullable disable

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    // Per-system device pose for one scan; devState carries
    // (current, committed, from, to, activeWork) between scans.
    internal sealed partial class DevicePoseFrameBuilder
        : FSharpFunc<Tuple<string, FSharpList<IrWork>>, Tuple<string, DevicePoseFrameState>>
    {
        /// <summary>
        /// Reads this system's previous pose tuple, then picks one of three branches: a running
        /// work moves the pose toward its target, a finished work snaps the pose onto its target,
        /// and otherwise the pose is held. The new tuple is written back before the frame state is
        /// returned. The Dictionary indexer throws KeyNotFoundException if devState has no entry
        /// for the system.
        /// </summary>
        public override Tuple<string, DevicePoseFrameState> Invoke(Tuple<string, FSharpList<IrWork>> tupledArg)
        {
            string system = tupledArg.Item1;
            FSharpList<IrWork> works = tupledArg.Item2;
            Tuple<double, double, double, double, FSharpOption<string>> prev = devState[system];
            double prevTo = prev.Item4;
            double prevCurrent = prev.Item1;
            double prevCommitted = prev.Item2;
            double prevFrom = prev.Item3;
            FSharpOption<string> prevWork = prev.Item5;

            // Systems with no stroke entry use 0.2 as the scale from normalized position to world
            // units.
            FSharpOption<double> strokeOpt = MapModule.TryFind<string, double>(system, strokeBySystem);
            double stroke = strokeOpt != null ? strokeOpt.Value : 0.2;

            // Only the first work in list order that passes GoingWorkFilter drives the pose, so if
            // two works of a group are running at once, the later one is ignored.
            FSharpOption<IrWork> goingWork = ListModule.TryFind<IrWork>(new GoingWorkFilter(snap), works);
            bool sensorVerified = SetModule.Contains<string>(system, sensorVerifiedSystems);

            double current, committed, from, to;
            FSharpOption<string> activeWork;
            string phase, syncState;

            if (goingWork != null)
            {
                IrWork work = goingWork.Value;
                FSharpOption<double> target = ResolveWorkTarget(ir, explicitTargets, worksByIdMap, work.Id);
                // With no resolvable target, from and to both collapse onto the last position, so
                // the device stays still while the work is still reported as active.
                if (target == null)
                {
                    current = prevCurrent;
                    committed = prevCommitted;
                    from = prevCurrent;
                    to = prevCurrent;
                    activeWork = FSharpOption<string>.Some(work.Id);
                    phase = "Going";
                    syncState = "UNSYNCED_HOLD";
                }
                else
                {
                    double targetValue = target.Value;
                    // A move counts as the same move when the same work is still active and its
                    // target differs by at most 1e-6. In that case the start point is kept from
                    // the earlier scan, so the curve continues from where the motion began.
                    // Restarting from prevCurrent on every scan would re-apply the easing to an
                    // ever-shorter distance.
                    bool sameMove = prevWork != null && string.Equals(prevWork.Value, work.Id)
                        && Math.Abs(prevTo - targetValue) <= 1e-06;
                    double start = sameMove ? prevFrom : prevCurrent;
                    // The lower bound of 1 keeps the division below defined when a work has a zero
                    // or negative duration.
                    int durationMs = Math.Max(1, work.DurationMs);
                    // The F# Map indexer throws KeyNotFoundException if the snapshot has no
                    // elapsed entry for this work.
                    int elapsed = snap.elapsedByPhase[work.Id];
                    // Progress is clamped to [0, 1]; for example, 250 ms elapsed of 1000 ms gives
                    // 0.25, and 1500 ms of 1000 ms gives 1.
                    double progress = Math.Min(1d, Math.Max(0d, (double)elapsed / (double)durationMs));
                    // Smoothstep 3p² − 2p³ starts and ends with zero slope. At p = 0.25 it gives
                    // 0.1875 − 0.03125 = 0.15625, and at p = 0.5 it gives exactly 0.5.
                    double eased = 3d * progress * progress - 2d * progress * progress * progress;
                    // Example: with start 0.0, target 1.0 and eased 0.15625, the interpolated
                    // position is 0.15625; with start 1.0 and target 0.0, it is 0.84375.
                    double interpolated = start + (targetValue - start) * eased;

                    bool pulseExpired = false;
                    // For a pulse action with a positive width, an entry in pulseExpiredMap takes
                    // precedence; without one, the pulse counts as expired once elapsed time
                    // reaches the pulse width.
                    if (work.ActionPolicy is ActionPolicy.ActionPulse pulse && pulse.durationMs > 0)
                    {
                        FSharpOption<bool> expired = MapModule.TryFind<string, bool>(work.Id, snap.pulseExpiredMap);
                        pulseExpired = expired != null ? expired.Value : elapsed >= pulse.durationMs;
                    }

                    // The pose freezes only while the work's output flag is off and its pulse has
                    // not expired. An expired pulse lets the display keep interpolating even
                    // though the output has already dropped.
                    bool hold = !snap.outputFlags[work.Id] && !pulseExpired;
                    current = hold ? prevCurrent : interpolated;
                    committed = prevCommitted;
                    from = start;
                    to = targetValue;
                    activeWork = FSharpOption<string>.Some(work.Id);
                    phase = "Going";
                    // A frozen pose reports UNSYNCED_HOLD regardless of sensors. A moving pose
                    // reports SENSOR_TRACKING only for systems listed in sensorVerifiedSystems,
                    // and DISPLAY_PREVIEW_INTERPOLATING otherwise.
                    syncState = hold ? "UNSYNCED_HOLD"
                        : sensorVerified ? "SENSOR_TRACKING"
                        : "DISPLAY_PREVIEW_INTERPOLATING";
                }
            }
            else
            {
                // When no work is running, the previously active work is tried first if its phase
                // is "Finish", so the pose settles on that work's target. Only if that lookup
                // finds nothing is the first work matching FinishedWorkTargetFilter used.
                FSharpOption<IrWork> finishedWork = null;
                if (prevWork != null)
                {
                    string prevId = prevWork.Value;
                    bool prevFinished = MapModule.ContainsKey<string, string>(prevId, snap.phaseMap)
                        && string.Equals(snap.phaseMap[prevId], "Finish");
                    if (prevFinished)
                    {
                        finishedWork = ListModule.TryFind<IrWork>(
                            new ActiveWorkTargetFilter(ir, explicitTargets, worksByIdMap, prevId), works);
                    }
                }
                if (finishedWork == null)
                {
                    finishedWork = ListModule.TryFind<IrWork>(
                        new FinishedWorkTargetFilter(ir, explicitTargets, worksByIdMap, snap), works);
                }

                if (finishedWork != null)
                {
                    IrWork work = finishedWork.Value;
                    FSharpOption<double> target = ResolveWorkTarget(ir, explicitTargets, worksByIdMap, work.Id);
                    // This is the only branch that changes committed. All four positions collapse
                    // onto the target, or onto the last position if no target resolves, so the
                    // next move starts from rest.
                    double settled = target != null ? target.Value : prevCurrent;
                    current = settled;
                    committed = settled;
                    from = settled;
                    to = settled;
                    activeWork = FSharpOption<string>.Some(work.Id);
                    phase = "Finish";
                    syncState = sensorVerified ? "SENSOR_COMMITTED" : "DISPLAY_PREVIEW_COMMITTED";
                }
                else
                {
                    // Ready keeps every value from the previous scan, including the last active
                    // work id and its from/to span. A later restart of that same work toward the
                    // same target is therefore recognized as the same move.
                    current = prevCurrent;
                    committed = prevCommitted;
                    from = prevFrom;
                    to = prevTo;
                    activeWork = prevWork;
                    phase = "Ready";
                    syncState = sensorVerified ? "SENSOR_HOLD" : "UNSYNCED_HOLD";
                }
            }

            // Writing back before the return is what carries state between scans; the next Invoke
            // for this system reads this tuple as prev.
            devState[system] = new Tuple<double, double, double, double, FSharpOption<string>>(
                current, committed, from, to, activeWork);
            // If no work in the group has a reachable target, the scale is 0 and both world
            // positions come out as 0.
            bool hasTarget = ListModule.Exists<IrWork>(
                new TargetReachableFilter(ir, explicitTargets, worksByIdMap), works);
            double scale = hasTarget ? stroke : 0d;
            // Normalized positions are rounded to 4 decimals and world positions to 5. Example:
            // current 0.15625 with stroke 0.2 gives a normalized value of 0.1563 and a world value
            // of 0.03125.
            return new Tuple<string, DevicePoseFrameState>(system, new DevicePoseFrameState(
                system, system, activeWork, phase,
                Math.Round(current, 4), Math.Round(committed, 4), Math.Round(from, 4), Math.Round(to, 4),
                Math.Round(current * scale, 5), Math.Round(to * scale, 5), syncState));
        }
    }

    internal sealed partial class TokenFrameChooser
        : FSharpFunc<IrWork, FSharpOption<Tuple<string, TokenFrameState>>>
    {
        public FSharpMap<string, FSharpList<double>> coords;
        public ScanSnapshot snap;

        internal TokenFrameChooser(FSharpMap<string, FSharpList<double>> coords, ScanSnapshot snap)
        {
            this.coords = coords;
            this.snap = snap;
        }

        /// <summary>
        /// A work holding a token root (a positive root id in the snapshot) carries that token at
        /// its coordinate, with the sub-roots merged into it; a work without one gives None.
        /// </summary>
        public override FSharpOption<Tuple<string, TokenFrameState>> Invoke(IrWork w)
        {
            // The F# Map indexer throws if tokenCounts has no entry for this work id; a zero or
            // negative count means the work holds no token.
            int root = snap.tokenCounts[w.Id];
            if (root <= 0)
                return null;
            // A root with no merge entry gets an empty list rather than None, so consumers always
            // receive a list.
            FSharpOption<FSharpList<int>> merged = MapModule.TryFind(root, snap.mergedRootMap);
            return FSharpOption<Tuple<string, TokenFrameState>>.Some(new Tuple<string, TokenFrameState>(
                root.ToString(System.Globalization.CultureInfo.InvariantCulture),
                new TokenFrameState(root, w.Id, coords[w.Id], merged == null ? FSharpList<int>.Empty : merged.Value)));
        }
    }

    /// <summary>
    /// Turns each ScanSnapshot into a Mils3DFrame. Everything except devState is read-only input
    /// shared by all scans; devState is mutated by every call.
    /// </summary>
    internal sealed class Mils3DFrameBuilder : FSharpFunc<ScanSnapshot, Mils3DFrame>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, double> explicitTargets;
        public FSharpMap<string, double> strokeBySystem;
        public FSharpSet<string> sensorVerifiedSystems;
        public FSharpMap<string, FSharpList<double>> coords;
        public FSharpMap<string, IrWork> worksByIdMap;
        public FSharpList<Tuple<string, FSharpList<IrWork>>> systemGroups;
        /// <summary>
        /// Keyed by system name, each tuple holds (current, committed, from, to, activeWork). It is
        /// passed by reference into every DevicePoseFrameBuilder, so it must already contain an
        /// entry for every system in systemGroups.
        /// </summary>
        public Dictionary<string, Tuple<double, double, double, double, FSharpOption<string>>> devState;

        internal Mils3DFrameBuilder(
            ControlProjectIr ir,
            FSharpMap<string, double> explicitTargets,
            FSharpMap<string, double> strokeBySystem,
            FSharpSet<string> sensorVerifiedSystems,
            FSharpMap<string, FSharpList<double>> coords,
            FSharpMap<string, IrWork> worksByIdMap,
            FSharpList<Tuple<string, FSharpList<IrWork>>> systemGroups,
            Dictionary<string, Tuple<double, double, double, double, FSharpOption<string>>> devState)
        {
            this.ir = ir;
            this.explicitTargets = explicitTargets;
            this.strokeBySystem = strokeBySystem;
            this.sensorVerifiedSystems = sensorVerifiedSystems;
            this.coords = coords;
            this.worksByIdMap = worksByIdMap;
            this.systemGroups = systemGroups;
            this.devState = devState;
        }

        public override Mils3DFrame Invoke(ScanSnapshot snap)
        {
            // MapModule.OfList keeps the last pair when keys repeat, so each key appears only once
            // in the joint map.
            FSharpMap<string, JointFrameState> joints = MapModule.OfList<string, JointFrameState>(
                ListModule.Map<IrWork, Tuple<string, JointFrameState>>(
                    new JointFrameStateBuilder(coords, snap), ir.Works));
            // A new pose builder is created for each scan to capture the current snapshot, while
            // devState is shared across all of them.
            FSharpMap<string, DevicePoseFrameState> devices = MapModule.OfList<string, DevicePoseFrameState>(
                ListModule.Map<Tuple<string, FSharpList<IrWork>>, Tuple<string, DevicePoseFrameState>>(
                    new DevicePoseFrameBuilder(ir, explicitTargets, strokeBySystem, sensorVerifiedSystems,
                        worksByIdMap, devState, snap), systemGroups));
            // Tokens are keyed by the root number as an invariant-culture string. If two works
            // report the same root, the later work in ir.Works wins.
            FSharpMap<string, TokenFrameState> tokens = MapModule.OfList<string, TokenFrameState>(
                ListModule.Choose<IrWork, Tuple<string, TokenFrameState>>(
                    new TokenFrameChooser(coords, snap), ir.Works));
            return new Mils3DFrame(snap.scanNumber, snap.durationMs, snap.exitTotal,
                joints, devices, tokens, snap.partTraceData);
        }
    }

    /// <summary>
    /// Projects a work to its Id; the single shared Instance is used so no new closure is allocated
    /// per call.
    /// </summary>
    internal sealed class WorkIdSelector6 : FSharpFunc<IrWork, string>
    {
        internal WorkIdSelector6()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdSelector6 Instance = new WorkIdSelector6();
    }

    /// <summary>
    /// Keeps works whose flow name does not begin with the "__api_boundary__" prefix, compared
    /// ordinally (case-sensitive, culture-independent).
    /// </summary>
    internal sealed class NotApiBoundaryFilter : FSharpFunc<IrWork, bool>
    {
        internal NotApiBoundaryFilter()
        {
        }

        public override bool Invoke(IrWork w)
        {
            return !w.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal);
        }

        internal static readonly NotApiBoundaryFilter Instance = new NotApiBoundaryFilter();
    }

    /// <summary>
    /// Accepts only works that belong to an active system, do not start in the finished state and
    /// are outside the "__api_boundary__" flows.
    /// </summary>
    internal sealed class ActiveUnfinishedWorkFilter : FSharpFunc<IrWork, bool>
    {
        internal ActiveUnfinishedWorkFilter()
        {
        }

        public override bool Invoke(IrWork w)
        {
            if (w.SystemKind.Equals(SystemKind.ActiveSystem) && !w.InitialFinished)
            {
                return !w.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal);
            }
            return false;
        }

        internal static readonly ActiveUnfinishedWorkFilter Instance = new ActiveUnfinishedWorkFilter();
    }

    /// <summary>
    /// Same test as ActiveUnfinishedWorkFilter without the system-kind condition: not initially
    /// finished and not in an "__api_boundary__" flow.
    /// </summary>
    internal sealed class SecondWorkFinder : FSharpFunc<IrWork, bool>
    {
        internal SecondWorkFinder()
        {
        }

        public override bool Invoke(IrWork w)
        {
            if (w.InitialFinished)
            {
                return false;
            }
            return !w.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal);
        }

        internal static readonly SecondWorkFinder Instance = new SecondWorkFinder();
    }

    /// <summary>
    /// Tests whether a work id is in the "Going" phase in the first snapshot of the trace; later
    /// snapshots are not consulted, and an id missing from phaseMap counts as not going.
    /// </summary>
    internal sealed class GoingTraceCheck : FSharpFunc<string, bool>
    {
        public FSharpList<ScanSnapshot> trace;

        internal GoingTraceCheck(FSharpList<ScanSnapshot> trace)
        {
            this.trace = trace;
        }

        public override bool Invoke(string m)
        {
            FSharpOption<string> phase = MapModule.TryFind<string, string>(m, trace[0].phaseMap);
            return phase != null && string.Equals(phase.Value, "Going");
        }
    }

    /// <summary>
    /// Self-check that runs two scans with both members of a mutex stimulated at scan 0. Only the
    /// first entry of ir.Mutexes or ir.ZoneMutexes is tested.
    /// </summary>
    internal sealed class MutexConsistencyCheck : FSharpFunc<Unit, bool>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, int> baseTokens;

        internal MutexConsistencyCheck(ControlProjectIr ir, FSharpMap<string, int> baseTokens)
        {
            this.ir = ir;
            this.baseTokens = baseTokens;
        }

        public override bool Invoke(Unit unitVar0)
        {
            if (!ir.Mutexes.IsEmpty)
            {
                IrMutex mutex = ir.Mutexes.Head;
                // For a pairwise mutex, the check fails only if left and right are both "Going"
                // after the first scan.
                FSharpList<string> pair = FSharpList<string>.Cons(mutex.Left,
                    FSharpList<string>.Cons(mutex.Right, FSharpList<string>.Empty));
                FSharpMap<int, FSharpSet<string>> stim = MapModule.OfList<int, FSharpSet<string>>(
                    FSharpList<Tuple<int, FSharpSet<string>>>.Cons(
                        new Tuple<int, FSharpSet<string>>(0, new FSharpSet<string>(pair)),
                        FSharpList<Tuple<int, FSharpSet<string>>>.Empty));
                FSharpList<ScanSnapshot> trace = runScans(ir, 2, stim, baseTokens);
                if (string.Equals(trace[0].phaseMap[mutex.Left], "Going"))
                {
                    return !string.Equals(trace[0].phaseMap[mutex.Right], "Going");
                }
                return true;
            }
            // Zone mutexes with fewer than two members are skipped here and handled by the later
            // cases.
            if (!ir.ZoneMutexes.IsEmpty && ir.ZoneMutexes.Head.Members.Length >= 2)
            {
                IrZoneMutex zone = ir.ZoneMutexes.Head;
                FSharpList<string> pair = FSharpList<string>.Cons(zone.Members[0],
                    FSharpList<string>.Cons(zone.Members[1], FSharpList<string>.Empty));
                FSharpMap<int, FSharpSet<string>> stim = MapModule.OfList<int, FSharpSet<string>>(
                    FSharpList<Tuple<int, FSharpSet<string>>>.Cons(
                        new Tuple<int, FSharpSet<string>>(0, new FSharpSet<string>(pair)),
                        FSharpList<Tuple<int, FSharpSet<string>>>.Empty));
                FSharpList<ScanSnapshot> trace = runScans(ir, 2, stim, baseTokens);
                // A capacity of zero or less is treated as 1. Example: capacity 0 and two
                // stimulated members both going gives 2 ≤ 1, so the check fails.
                return ListModule.Filter<string>(new GoingTraceCheck(trace), zone.Members).Length
                    <= Math.Max(1, zone.Capacity);
            }
            // With no mutex of either kind to test, projects with at least two works fall back to
            // the system-level ordering check, and projects with fewer works pass.
            if (ir.Works.Length >= 2)
            {
                return VerifySystemMutexOrdering(ir, baseTokens, null);
            }
            return true;
        }
    }

    /// <summary>
    /// Used with MapModule.ForAll, these predicates hold only when every output flag in a snapshot
    /// is false. The two classes have identical bodies.
    /// </summary>
    internal sealed class NegateFirstScanFlag : OptimizedClosures.FSharpFunc<string, bool, bool>
    {
        internal NegateFirstScanFlag()
        {
        }

        public override bool Invoke(string _arg1, bool v)
        {
            return !v;
        }

        internal static readonly NegateFirstScanFlag Instance = new NegateFirstScanFlag();
    }

    internal sealed class NegateSecondScanFlag : OptimizedClosures.FSharpFunc<string, bool, bool>
    {
        internal NegateSecondScanFlag()
        {
        }

        public override bool Invoke(string _arg2, bool v)
        {
            return !v;
        }

        internal static readonly NegateSecondScanFlag Instance = new NegateSecondScanFlag();
    }

    internal sealed class GlobalGateDropCheck : FSharpFunc<Unit, bool>
    {
        public ControlProjectIr ir;
        public FSharpList<string> workOrder;
        public string firstWid;
        public FSharpMap<string, int> baseTokens;

        internal GlobalGateDropCheck(ControlProjectIr ir, FSharpList<string> workOrder, string firstWid, FSharpMap<string, int> baseTokens)
        {
            this.ir = ir;
            this.workOrder = workOrder;
            this.firstWid = firstWid;
            this.baseTokens = baseTokens;
        }

        /// <summary>
        /// Boots a scan state and stimulates firstWid once, then runs two unstimulated scans. It
        /// passes only if all outputs are off in both later snapshots and the elapsed time of
        /// firstWid did not advance between them. workOrder is consulted only to pass trivially
        /// when it is empty.
        /// </summary>
        public override bool Invoke(Unit unitVar0)
        {
            if (workOrder.IsEmpty)
            {
                return true;
            }
            ScanState initial = initScanStateWithOriginBoot(ir, baseTokens, false);
            // The stimulated first scan passes true; the two follow-up scans pass false and an
            // empty stimulus set.
            Tuple<ScanState, ScanSnapshot> first = stepScan1(ir, initial, SetModule.Singleton<string>(firstWid), true);
            Tuple<ScanState, ScanSnapshot> second = stepScan1(ir, first.Item1, SetModule.Empty<string>(), false);
            ScanSnapshot secondSnap = second.Item2;
            Tuple<ScanState, ScanSnapshot> third = stepScan1(ir, second.Item1, SetModule.Empty<string>(), false);
            ScanSnapshot thirdSnap = third.Item2;
            if (MapModule.ForAll<string, bool>(NegateFirstScanFlag.Instance, secondSnap.outputFlags)
                && MapModule.ForAll<string, bool>(NegateSecondScanFlag.Instance, thirdSnap.outputFlags))
            {
                // Equal elapsed values between the second and third snapshots mean the work's
                // timer stopped once its outputs dropped.
                return secondSnap.elapsedByPhase[firstWid] == thirdSnap.elapsedByPhase[firstWid];
            }
            return false;
        }
    }

    internal sealed class FirstWorkDurationOverride : FSharpFunc<IrWork, IrWork>
    {
        public string firstWid;
        public int StepMs;

        internal FirstWorkDurationOverride(string firstWid, int dt)
        {
            this.firstWid = firstWid;
            this.StepMs = dt;
        }

        /// <summary>
        /// The work whose Id equals firstWid is rebuilt with three positional arguments overridden:
        /// a literal false, StepMs × 5 and StepMs. With a 10 ms step, these are 50 and 10. Every
        /// other work is returned as the same instance.
        /// </summary>
        public override IrWork Invoke(IrWork w)
        {
            if (string.Equals(w.Id, firstWid))
            {
                return new IrWork(w.SourceName, w.Uid, w.Id, w.QualifiedId, w.DeclarationOrder, w.SystemName,
                    w.SystemInstanceId, w.SystemKind, w.FlowName, w.IsOriginWork, w.InitialPhase, false,
                    StepMs * 5, w.SensingMs, StepMs, w.ActionPolicy, w.SensingPolicy, w.WhenExpr, w.SkipWhenExpr,
                    w.WhileExpr, w.Interlocks, w.TokenOps, w.Calls, w.CallBindings, w.IoSpecs, w.MintedIds);
            }
            return w;
        }
    }

    internal sealed class FirstStimulusCheck : FSharpFunc<Unit, bool>
    {
        public ControlProjectIr ir;
        public string firstWid;
        public FSharpMap<string, int> baseTokens;
        public FSharpMap<int, FSharpSet<string>> firstStim;

        internal FirstStimulusCheck(ControlProjectIr ir, string firstWid, FSharpMap<string, int> baseTokens, FSharpMap<int, FSharpSet<string>> firstStim)
        {
            this.ir = ir;
            this.firstWid = firstWid;
            this.baseTokens = baseTokens;
            this.firstStim = firstStim;
        }

        /// <summary>
        /// A project with no works passes trivially; otherwise the result comes entirely from
        /// VerifyZoneStEquivalence for the first work and its stimulus map.
        /// </summary>
        public override bool Invoke(Unit unitVar0)
        {
            if (ir.Works.IsEmpty)
            {
                return true;
            }
            return VerifyZoneStEquivalence(ir, firstWid, baseTokens, firstStim, null);
        }
    }

    /// <summary>
    /// Forwards a single string argument to the wrapped closure unchanged.
    /// </summary>
    internal sealed class StringApplyFunc : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> SecondStage;

        internal StringApplyFunc(FSharpFunc<string, string> clo2)
        {
            this.SecondStage = clo2;
        }

        public override string Invoke(string arg20)
        {
            return SecondStage.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applies the first argument to the wrapped curried closure, then wraps the resulting
    /// one-argument function in StringApplyFunc. Calling it gives the same result as calling the
    /// inner curried function directly.
    /// </summary>
    internal sealed class StringCurryFunc2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

        internal StringCurryFunc2(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.FirstStage = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> next = FirstStage.Invoke(arg10);
            return new StringApplyFunc(next);
        }
    }

    /// <summary>
    /// Identical in behaviour to StringApplyFunc: it passes its argument straight to SecondStage.
    /// </summary>
    internal sealed class StringChainFunc : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> SecondStage;

        internal StringChainFunc(FSharpFunc<string, string> clo2)
        {
            this.SecondStage = clo2;
        }

        public override string Invoke(string arg20)
        {
            return SecondStage.Invoke(arg20);
        }
    }

    /// <summary>
    /// Same two-stage application as StringCurryFunc2, except that the partial result is wrapped in
    /// StringChainFunc.
    /// </summary>
    internal sealed class StringCurryFuncAlt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

        internal StringCurryFuncAlt(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.FirstStage = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> next = FirstStage.Invoke(arg10);
            return new StringChainFunc(next);
        }
    }

    internal sealed partial class FaultHs02Probe : FSharpFunc<Unit, bool>
    {
        /// <summary>
        /// Captured inputs for a unit-taking check: the project, the first work and system ids,
        /// stCode, base token counts and the first-scan stimulus map.
        /// </summary>
        public ControlProjectIr ir;
        public string firstWid;
        public string firstSid;
        public string stCode;
        public FSharpMap<string, int> baseTokens;
        public FSharpMap<int, FSharpSet<string>> firstStim;
    }
}
