/*
 * Supplies the building blocks of a SILS control scan. It builds the starting control state from a
 * compiled program and answers per-scan questions: may a work run, does a peer on the same system
 * instance hold it, which live call drives a work, how deep a call tree is, and which works count
 * as stalled. Most helpers are pure reads over the program's IR, plans and call list and over the
 * per-work kernel state. GuardEvaluator and InterlockExpressionCheck capture their arguments so
 * that guard and interlock checks can be passed around as F# functions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsControl
    {
        /// <summary>
        /// Always throws, with the message "code: text"; the generic return type lets it stand
        /// wherever an expression of any type is expected.
        /// </summary>
        internal static T fail<T>(string code, string text) =>
            throw new InvalidOperationException($"{code}: {text}");
        /// <summary>
        /// Returns the Ok value; on an Error it throws, and the message joins the error's code,
        /// reference and message.
        /// </summary>
        internal static T require<T>(FSharpResult<T, Melronor.Ir.TypedInputError> r) =>
            r.IsOk ? r.ResultValue
                   : throw new InvalidOperationException($"{r.ErrorValue.Code}: {r.ErrorValue.Reference} {r.ErrorValue.Message}");

        /// <summary>
        /// Maps each output port name to its port's safe value, so that outputs start at their safe
        /// values.
        /// </summary>
        internal static FSharpMap<string, Melronor.Ir.PlantValue> safe(Melronor.Ir.SilsProgram program) =>
            MapModule.Map(FuncConvert.FromFunc((string _, Melronor.Ir.PlantPort p) => p.SafeValue.Value), program.OutputPorts);
        public static SilsControlState initialize(Melronor.Ir.SilsProgram program)
        {
            // Product bindings become a map from entry work id to root id; if two bindings share
            // an entry work id, MapModule.OfList keeps the later one.
            var works = RuntimeEngine.initScanStateWithOriginBoot(program.Ir, MapModule.OfList(
                    ListModule.Map(FuncConvert.FromFunc((Melronor.Ir.SilsProductBinding b) => Tuple.Create(b.EntryWorkId, b.RootId)), program.ProductBindings)), false);
            // Each planned call starts with a receipt in phase "Unissued", with both numeric
            // fields set to zero, keyed by call id.
            var calls = MapModule.OfList(ListModule.Map(
                    FuncConvert.FromFunc((Melronor.Ir.SilsCallPlan c) => Tuple.Create(c.Id, new SilsCallReceipt(c.Id, c.Caller, c.Target, "Unissued", 0, 0))),
                    program.Calls));
            // Apart from works, call receipts and output values, the state starts empty, and the
            // writer slot is null.
            return new SilsControlState(works, calls, MapModule.Empty<string, bool>(),
                MapModule.Empty<string, Tuple<long, int>>(),
                safe(program), MapModule.Empty<string, SilsWriter>(), null,
                FSharpList<SilsCallLifecycle.Event>.Empty,
                FSharpList<SilsCallLifecycle.CommandReceipt>.Empty);
        }

        /// <summary>
        /// The scan number is cast to int, so values beyond the int range are truncated. Evaluation
        /// goes through the observation layer with a GuardEvaluator, so the observer can record
        /// each decision.
        /// </summary>
        internal static bool EvaluateGuard(
            FSharpOption<FSharpFunc<ControlRuntimeDecision, Microsoft.FSharp.Core.Unit>> observer,
            Melronor.Ir.SilsProgram program, long scan,
            FSharpMap<string, Melronor.Ir.ScalarValue> env, Melronor.Ir.IrWork w,
            bool fallback, FSharpOption<string> expr) =>
            SilsControlObservation.guard(observer, (int)scan, w.Id, expr, env,
                new GuardEvaluator(program, env, w, fallback, expr));

        /// <summary>
        /// True only if every interlock expression of the call holds; a call with no interlocks
        /// passes.
        /// </summary>
        internal static bool InterlocksSatisfied(Melronor.Ir.SilsProgram program,
            FSharpMap<string, Melronor.Ir.ScalarValue> env, Melronor.Ir.SilsCallPlan c) =>
            ListModule.ForAll(new InterlockExpressionCheck(program, env), c.Interlocks);

        // WHILE gate first, then every effective interlock of the work.
        internal static bool CanRunWork(
            FSharpOption<FSharpFunc<ControlRuntimeDecision, Microsoft.FSharp.Core.Unit>> observer,
            Melronor.Ir.SilsProgram program, long scan,
            FSharpMap<string, Melronor.Ir.ScalarValue> env, Melronor.Ir.IrWork w) =>
            EvaluateGuard(observer, program, scan, env, w, true, w.WhileExpr) &&
            ListModule.ForAll(FuncConvert.FromFunc((Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrInterlockSpec> t) =>
                    EvaluateGuard(observer, program, scan, env, t.Item1, true,
                                  FSharpOption<string>.Some(t.Item2.Expr))),
                Melronor.Ir.IrSafetyInterlock.effectiveWorkInterlocks(program.Ir, w));

        // A peer on the same system instance that holds it, unless a mutex pairs the two works.
        internal static bool HasConflictingPeer(Melronor.Ir.SilsProgram program, SilsControlState state, Melronor.Ir.IrWork target) =>
            ListModule.Exists(FuncConvert.FromFunc((Melronor.Ir.IrWork peer) =>
            {
                // The peer's state is looked up before the filters run, so every work in the IR
                // must have an entry in the kernel map, or the map indexer throws.
                var peerState = state.KernelState.works[peer.Id];
                // Works on other system instances never conflict, and neither does the target with
                // itself.
                if (!string.Equals(peer.SystemInstanceId, target.SystemInstanceId) || string.Equals(peer.Id, target.Id))
                    return false;
                // A peer that has no output intent, no latched memory and no active tail holds
                // nothing.
                if (!(peerState.outputIntentFlag || peerState.latchMemFlag || peerState.tailActiveFlag))
                    return false;
                // An active tail always conflicts. Otherwise a mutex whose two sides equal the
                // pair in either order excuses the hold, because the sides are compared as sets.
                // For example, with a mutex (A,B), a latched A against target B gives no conflict.
                return peerState.tailActiveFlag || !ListModule.Exists(FuncConvert.FromFunc((Melronor.Ir.IrMutex m) =>
                        new FSharpSet<string>(new[] { m.Left, m.Right }).Equals(new FSharpSet<string>(new[] { peer.Id, target.Id }))),
                    program.Ir.Mutexes);
            }), program.Ir.Works);

        internal static FSharpOption<Melronor.Ir.SilsCallPlan> FindCallForWork(
            Melronor.Ir.SilsProgram program, SilsControlState state,
            FSharpRef<FSharpMap<string, SilsCallReceipt>> calls, string id) =>
            ListModule.TryFind(FuncConvert.FromFunc((Melronor.Ir.SilsCallPlan c) =>
            {
                // Every planned call id must have a receipt in the calls map. The current map
                // contents are read at each check, so updates made earlier in the scan are seen.
                var receipt = calls.contents[c.Id];
                // Only a receipt from the target's current execution counts, and only while it is
                // Running or Succeeded; the first matching plan in list order wins.
                return string.Equals(c.Target, id) && receipt.targetExecId == state.KernelState.works[id].execIdValue &&
                       (string.Equals(receipt.phase, "Running") || string.Equals(receipt.phase, "Succeeded"));
            }), program.Calls);

        // Longest call path below a work; cyclic edges count as zero.
        internal static int ComputeCallHeight(
            FSharpMap<string, FSharpList<Melronor.Ir.SilsCallPlan>> callGroups,
            Dictionary<string, int> heightMemo, HashSet<string> visiting, string wid)
        {
            // Memoised heights are reused across calls that share the same dictionary.
            if (heightMemo.TryGetValue(wid, out var found)) return found;
            // A work already on the recursion path counts as height 0, which cuts cycles. With
            // A→B→A, the height of A is 1 + (1 + 0) = 2, and B is memoised as 1 because it was
            // reached from A.
            if (!visiting.Add(wid)) return 0;
            var group = MapModule.TryFind(wid, callGroups);
            var plans = group != null ? group.Value : FSharpList<Melronor.Ir.SilsCallPlan>.Empty;
            var height = plans.IsEmpty
                ? 0
                : 1 + plans.Select(c => ComputeCallHeight(callGroups, heightMemo, visiting, c.Target)).Max();
            // The work leaves the path set so that other branches may reach it again without being
            // treated as a cycle.
            visiting.Remove(wid);
            heightMemo[wid] = height;
            return height;
        }

        internal static IEnumerable<string> GetStalledWorkIds(
            Melronor.Ir.SilsProgram program, SilsControlState state,
            FSharpMap<string, bool> sensedMap,
            FSharpMap<string, FSharpList<Melronor.Ir.SilsCallPlan>> callGroups,
            Melronor.Ir.IrWork w, Microsoft.FSharp.Core.Unit unitVar)
        {
            // A work in the Going phase is never reported.
            if (state.KernelState.works[w.Id].phaseValue.Equals(Melronor.Core.Phase.Going))
                return SeqModule.Empty<string>();
            var plan = program.WorkPlans[w.Id];
            var group = MapModule.TryFind(w.Id, callGroups);
            var cs = group != null ? group.Value : FSharpList<Melronor.Ir.SilsCallPlan>.Empty;
            var hasCalls = ListModule.Exists(FuncConvert.FromFunc((Melronor.Ir.SilsCallPlan c) =>
                    string.Equals(c.Target, w.Id) && (!c.Inputs.IsEmpty || !c.Outputs.IsEmpty)),
                program.Calls);
            // A work is reported only when it has no planned inputs or outputs, makes no calls, is
            // not the target of any call that carries inputs or outputs, and reads true in the
            // sensed map. Because of short-circuiting, the sensed map is consulted only when all
            // the earlier conditions hold.
            return plan.Outputs.IsEmpty && plan.Inputs.IsEmpty && cs.IsEmpty && !hasCalls
                   && sensedMap[w.Id]
                ? SeqModule.Singleton(w.Id) : SeqModule.Empty<string>();
        }

        /// <summary>
        /// Follows the same peer rule as HasConflictingPeer, but reads the mid-scan work states,
        /// and lets the passive-resource hold handoff excuse a non-tail hold in place of a mutex.
        /// </summary>
        internal static bool IsSystemInstanceBusy(Melronor.Ir.SilsProgram program,
            FSharpRef<FSharpMap<string, WorkRuntimeState>> midWorks, Melronor.Ir.IrWork tw)
        {
            var resId = tw.SystemInstanceId;
            return ListModule.Exists(FuncConvert.FromFunc((Melronor.Ir.IrWork peer) =>
            {
                var peerState = midWorks.contents[peer.Id];
                if (!string.Equals(peer.SystemInstanceId, resId) || string.Equals(peer.Id, tw.Id))
                    return false;
                if (!(peerState.outputIntentFlag || peerState.latchMemFlag || peerState.tailActiveFlag))
                    return false;
                return peerState.tailActiveFlag ||
                       !Melronor.Ir.PassiveSystemResources.allowsHoldHandoff(program.Ir, tw.Id, peer.Id);
            }), program.Ir.Works);
        }

        /// <summary>
        /// Linear scan using ordinal string equality; an empty list gives false.
        /// </summary>
        internal static bool ListContains<T>(string value, T e, FSharpList<string> xs)
        {
            while (!xs.IsEmpty)
            {
                if (string.Equals(value, xs.Head)) return true;
                xs = xs.Tail;
            }
            return false;
        }

        internal sealed partial class GuardEvaluator : FSharpFunc<Microsoft.FSharp.Core.Unit, bool>
        {
            /// <summary>
            /// The fields hold the arguments of one guard check, so the check can run later as an
            /// F# function.
            /// </summary>
            public Melronor.Ir.SilsProgram program;
            public FSharpMap<string, Melronor.Ir.ScalarValue> env;
            public Melronor.Ir.IrWork w;
            public bool fallback;
            public FSharpOption<string> expr;

            internal GuardEvaluator(Melronor.Ir.SilsProgram program, FSharpMap<string, Melronor.Ir.ScalarValue> env,
                Melronor.Ir.IrWork w, bool fallback, FSharpOption<string> expr)
            {
                this.program = program;
                this.env = env;
                this.w = w;
                this.fallback = fallback;
                this.expr = expr;
            }
        }

        internal sealed partial class InterlockExpressionCheck : FSharpFunc<Melronor.Ir.ScalarExpression, bool>
        {
            /// <summary>
            /// Captures the program and environment shared by every interlock expression checked in
            /// one ForAll pass.
            /// </summary>
            public Melronor.Ir.SilsProgram program;
            public FSharpMap<string, Melronor.Ir.ScalarValue> env;

            internal InterlockExpressionCheck(Melronor.Ir.SilsProgram program, FSharpMap<string, Melronor.Ir.ScalarValue> env)
            {
                this.program = program;
                this.env = env;
            }
        }
    }
}
