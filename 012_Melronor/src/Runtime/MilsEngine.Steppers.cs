using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class MilsEngine
    {
        /// <summary>
        /// The settings of one MILS trial scan: the guard of the scan-start state, the own
        /// durations, and every work permitted to run, time and complete.
        /// </summary>
        internal static MilsScanSettings TrialScanSettings(ControlProjectIr ir, FSharpMap<string, int> ownDurations, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard, FSharpSet<string> resets)
        {
            FSharpSet<string> all = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc<IrWork, string>(w => w.Id), ir.Works));
            return new MilsScanSettings(guard, ownDurations, all, all, all, resets);
        }

        /// <summary>
        /// One scan of the fractal topology: the guard of the current state, one kernel step
        /// through stepScan, then the call ledger advanced from the stepped state (calls observe
        /// the work observeOf names).
        /// </summary>
        internal static Tuple<ScanState, FSharpOption<ScanSnapshot>, FSharpMap<string, MilsCallState>> stepMilsV2Fractal(
            ControlProjectIr ir,
            FSharpMap<string, IrWork> byId,
            FSharpMap<string, int> ownDurations,
            FSharpList<MilsCall> calls,
            FSharpMap<string, FSharpList<MilsCall>> callGroups,
            FSharpFunc<MilsCall, string> observeOf,
            FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId,
            FSharpMap<string, string> passiveResourceByWorkId,
            FSharpMap<string, string[]> mutexPeersByWorkId,
            MilsFractalTopology fractalTopo,
            bool emitSnapshot,
            Dictionary<string, int> elig,
            int curScan,
            ScanState curState,
            FSharpMap<string, MilsCallState> curLedger,
            FSharpMap<string, int> latchResumes,
            FSharpSet<string> starts,
            FSharpSet<string> aborts,
            FSharpSet<string> resets,
            bool globalGate,
            FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
            FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt,
            OptimizedClosures.FSharpFunc<MilsScanSettings, ScanState, FSharpSet<string>, FSharpSet<string>, Tuple<ScanState, FSharpOption<ScanSnapshot>>> stepScan)
        {
            var guard = guardAt.Invoke(null).Invoke(curState);
            MilsScanSettings settings = TrialScanSettings(ir, ownDurations, guard, resets);
            Tuple<ScanState, FSharpOption<ScanSnapshot>> stepped = stepScan.Invoke(settings, curState, starts, aborts);
            var observeByCallId = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc<MilsCall, Tuple<string, string>>(c => Tuple.Create(c.identifier, observeOf.Invoke(c))), calls));
            FSharpMap<string, MilsCallState> ledger = AdvanceCallStates(calls, byId, observeByCallId, stepped.Item1, curLedger, elig);
            return Tuple.Create(stepped.Item1, emitSnapshot ? stepped.Item2 : null, ledger);
        }

        /// <summary>
        /// One scan without a fractal topology: the guard built from the scan-start state, one
        /// MILS kernel step, then the call ledger advanced from the stepped state.
        /// </summary>
        internal static Tuple<ScanState, ScanSnapshot, FSharpMap<string, MilsCallState>> RunSequentialScanStep(
            FSharpMap<string, int> ownDurations,
            FSharpList<MilsCall> calls,
            FSharpMap<string, string> observeTargets,
            ControlProjectIr ir,
            FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings,
            MilsTokenContext tokCtx,
            Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled,
            FSharpMap<string, IrWork> byId,
            FSharpMap<string, string> observeByCallId,
            FSharpMap<string, FSharpList<MilsCall>> callGroups,
            FSharpMap<string, FSharpList<MilsCall>> callsByTarget,
            FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId,
            FSharpMap<string, string> passiveResourceByWorkId,
            FSharpMap<string, string[]> mutexPeersByWorkId,
            Dictionary<string, int> elig,
            int curScan,
            ScanState curState,
            FSharpMap<string, MilsCallState> curLedger,
            FSharpSet<string> starts,
            Unit unitVar)
        {
            var guard = BuildRunContext(observeTargets, ir, bindings, tokCtx, compiled, null, curState);
            MilsScanSettings settings = TrialScanSettings(ir, ownDurations, guard, SetModule.Empty<string>());
            Tuple<ScanState, ScanSnapshot> stepped = RuntimeEngine.stepMilsScan1(settings, ir, curState, starts);
            FSharpMap<string, MilsCallState> ledger = AdvanceCallStates(calls, byId, observeByCallId, stepped.Item1, curLedger, elig);
            return Tuple.Create(stepped.Item1, stepped.Item2, ledger);
        }

        /// <summary>
        /// A probe scan made no progress when the cone's works and edges are unchanged and every
        /// cone call keeps its ledger phase.
        /// </summary>
        internal static bool IsProbeStalled(FSharpList<int> coneEdgeIds, FSharpList<string> coneCallIds, FSharpSet<string> coneWorksWithCmd, ScanState probeState, FSharpMap<string, MilsCallState> ledger, ScanState nextState, FSharpMap<string, MilsCallState> nextLedger)
        {
            if (!RuntimeEngine.IsConeStateUnchanged(coneWorksWithCmd, coneEdgeIds, probeState, nextState)) return false;
            foreach (string id in coneCallIds)
            {
                FSharpOption<MilsCallState> before = MapModule.TryFind(id, ledger);
                FSharpOption<MilsCallState> after = MapModule.TryFind(id, nextLedger);
                string a = before != null ? before.Value.phaseName : null;
                string b = after != null ? after.Value.phaseName : null;
                if (!string.Equals(a, b, StringComparison.Ordinal)) return false;
            }
            return true;
        }
    }
}
