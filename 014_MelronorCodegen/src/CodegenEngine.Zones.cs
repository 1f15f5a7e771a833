using System;
using System.Collections.Generic;
using System.Text;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// Zone 3 of the 5-zone program for a project without closed direct calls. The stages follow
        /// the scan kernel's order: B2a timer progression and completion, B2b token snapshots,
        /// mutexes and edge/admission arbitration, B3 start freeze, token effects and explicit
        /// resets, B4 output intent. Every stage reads the B0 snapshots and writes the NEXT values
        /// that the B5 commit copies. A ds2/v1 project's calls (it has no closed flow) run through
        /// the stages of EmitExecutionZonesWithDirectCalls, with the call registers it declares.
        /// </summary>
        internal static void EmitExecutionZones(ControlProjectIr ir, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> compileGuard, FSharpFunc<IrWork, FSharpFunc<IrCallSpec, string>> compileCallGuard, FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpMap<string, IrWork> worksById, FSharpMap<string, string> productKindByCmd, FSharpMap<string, int> productSpecByCmd, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<string, FSharpList<string>> forkPeersBySink, FSharpMap<string, int> flowExitSpecs, bool needTokenSpecs, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, bool hasV2Calls, FSharpSet<string> v2CallWorkIds, FSharpList<Tuple<string, string>> flowSnapKeys, FSharpMap<Tuple<string, string>, string> flowSnapVarByKey, bool useFlowTokenSnap, FSharpFunc<IrEdgeGroup, int> edgeTieKey, Unit unitVar)
        {
            if (ListModule.Exists<IrWork>(new WorkHasResolvedCalls2(resolvedCallsByWork), ir.Works))
            {
                EmitExecutionZonesWithDirectCalls(ir, compileGuard, compileCallGuard, tokenPlan, sb, worksById, productKindByCmd, productSpecByCmd, productSinkWorks, productScrapWorks, productFlows, forkPeersBySink, flowExitSpecs, needTokenSpecs, resolvedCallsByWork, hasV2Calls, v2CallWorkIds, new WorkRenderClosure(ir, tokenPlan), new WorkRenderAltClosure(ir, tokenPlan), flowSnapKeys, flowSnapVarByKey, useFlowTokenSnap, edgeTieKey, null);
                return;
            }
            FSharpSet<string> canTailSet = TailWorkIds(ir, resolvedCallsByWork, hasV2Calls);
            EmitNextStateSeed(ir, sb, needTokenSpecs);
            sb.AppendLine("(* B2a: Timer progression & completion *)");
            foreach (IrWork w in ir.Works)
            {
                // B0 already set CALLS_DONE to TRUE; without direct calls nothing clears it.
                EmitTimerCompletion(ir, tokenPlan, sb, productSinkWorks, productScrapWorks, canTailSet, w);
            }
            EmitArbitration(ir, tokenPlan, sb, worksById, productFlows, flowExitSpecs, needTokenSpecs, flowSnapKeys, flowSnapVarByKey, useFlowTokenSnap, edgeTieKey);
            sb.AppendLine("(* B3: Start freeze, token effects & explicit resets *)");
            foreach (IrWork w in ir.Works)
            {
                EmitStartFreeze(ir, tokenPlan, sb, productSinkWorks, productScrapWorks, canTailSet, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>.Empty, w);
            }
            foreach (IrWork w in ir.Works)
            {
                if (ShouldEmitWork(tokenPlan, productSinkWorks, productScrapWorks, w.Id))
                {
                    EmitWorkTokenDeclarations(ir, tokenPlan, sb, productSinkWorks, productScrapWorks, forkPeersBySink, needTokenSpecs, "", w, false, null);
                }
            }
            EmitExplicitResets(ir, sb);
            EmitOutputIntents(ir, sb, resolvedCallsByWork, hasV2Calls, canTailSet);
        }

        /// <summary>
        /// Zone 3 for a closed-flow project whose works issue direct calls. Besides the stages of
        /// EmitExecutionZones it completes running calls in B2a (CALLS_DONE gates the caller's
        /// completion) and dispatches the calls of Going callers in B3, lowest call height first, so
        /// a callee started by a call is itself Going before its own calls are dispatched.
        /// </summary>
        internal static void EmitExecutionZonesWithDirectCalls(ControlProjectIr ir, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> compileGuard, FSharpFunc<IrWork, FSharpFunc<IrCallSpec, string>> compileCallGuard, FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpMap<string, IrWork> worksById, FSharpMap<string, string> productKindByCmd, FSharpMap<string, int> productSpecByCmd, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<string, FSharpList<string>> forkPeersBySink, FSharpMap<string, int> flowExitSpecs, bool needTokenSpecs, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, bool hasV2Calls, FSharpSet<string> v2CallWorkIds, FSharpFunc<IrWork, FSharpFunc<FSharpFunc<string, string>, FSharpFunc<FSharpOption<FSharpFunc<string, string>>, string>>> renderWhen, FSharpFunc<IrWork, FSharpFunc<FSharpFunc<string, string>, FSharpFunc<FSharpOption<FSharpFunc<string, string>>, string>>> renderWhile, FSharpList<Tuple<string, string>> flowSnapKeys, FSharpMap<Tuple<string, string>, string> flowSnapVarByKey, bool useFlowTokenSnap, FSharpFunc<IrEdgeGroup, int> edgeTieKey, Unit unitVar)
        {
            FSharpSet<string> canTailSet = TailWorkIds(ir, resolvedCallsByWork, hasV2Calls);
            EmitNextStateSeed(ir, sb, needTokenSpecs);
            sb.AppendLine("(* B2a: CallLedger completion, timer progression & completion *)");
            foreach (IrWork w in ir.Works)
            {
                string sid = safeStId(w.Id);
                FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> calls = resolvedCallsByWork[w.Id];
                int idxC = 0;
                foreach (Tuple<IrCallSpec, string, FSharpList<int>> call in calls)
                {
                    string tsid = safeStId(call.Item2);
                    // The call succeeds once its observed work (the target unless the call names
                    // another) has finished the execution the call started on the target.
                    string osid = call.Item1.ObserveWorkIdOpt == null ? tsid : safeStId(call.Item1.ObserveWorkIdOpt.Value);
                    sb.AppendLine($"IF (C_{sid}_{idxC}_PHASE = 1) THEN");
                    sb.AppendLine($"    IF (W_{osid}_PHASE_SNAP = 2) AND (W_{tsid}_EXEC_SNAP = C_{sid}_{idxC}_TGT_EXEC) THEN");
                    EmitPhaseRegisterCode(tokenPlan, sb, idxC, sid, tsid, MapModule.TryFind<string, string>(call.Item2, productKindByCmd), null);
                    sb.AppendLine("    END_IF;");
                    sb.AppendLine("END_IF;");
                    idxC = idxC + 1;
                }
                if (!calls.IsEmpty)
                {
                    sb.AppendLine($"W_{sid}_CALLS_DONE := {string.Join(" AND ", ListModule.MapIndexed<Tuple<IrCallSpec, string, FSharpList<int>>, string>(new CallDoneJoiner(sid), calls))};");
                }
                EmitTimerCompletion(ir, tokenPlan, sb, productSinkWorks, productScrapWorks, canTailSet, w);
            }
            EmitArbitration(ir, tokenPlan, sb, worksById, productFlows, flowExitSpecs, needTokenSpecs, flowSnapKeys, flowSnapVarByKey, useFlowTokenSnap, edgeTieKey);
            sb.AppendLine("(* B3: Start freeze, call dispatch, token effects & explicit resets *)");
            foreach (IrWork w in ir.Works)
            {
                EmitStartFreeze(ir, tokenPlan, sb, productSinkWorks, productScrapWorks, canTailSet, resolvedCallsByWork[w.Id], w);
            }
            // Calls are dispatched from the leaves up: a work's height is one more than its
            // deepest callee, so every callee's start is visible before a higher caller is looked
            // at; at one height they go by target (CallArbitration.order), as the session's ledger orders them.
            Dictionary<string, int> heightMemo = new Dictionary<string, int>(StringComparer.Ordinal);
            HashSet<string> heightVisiting = new HashSet<string>(StringComparer.Ordinal);
            foreach (IrWork w in ir.Works)
            {
                ComputeWorkHeight(worksById, resolvedCallsByWork, heightMemo, heightVisiting, w.Id);
            }
            var allCalls = ListModule.Collect(FuncConvert.FromFunc<IrWork, FSharpList<Tuple<IrWork, int, Tuple<IrCallSpec, string, FSharpList<int>>>>>(w => ListModule.MapIndexed(FuncConvert.FromFunc<int, Tuple<IrCallSpec, string, FSharpList<int>>, Tuple<IrWork, int, Tuple<IrCallSpec, string, FSharpList<int>>>>((i, c) => Tuple.Create(w, i, c)), resolvedCallsByWork[w.Id])), ir.Works);
            foreach (var c in ListModule.SortBy(FuncConvert.FromFunc<Tuple<IrWork, int, Tuple<IrCallSpec, string, FSharpList<int>>>, Tuple<int, Tuple<string, string, string>>>(c => Tuple.Create(new WorkHeightLookup(heightMemo).Invoke(c.Item1), CallArbitration.order(ir, c.Item3.Item2, c.Item3.Item1))), allCalls))
            {
                EmitCallDispatch(ir, compileCallGuard, tokenPlan, sb, worksById, productKindByCmd, resolvedCallsByWork[c.Item1.Id], renderWhen, renderWhile, c.Item1, c.Item2);
            }
            foreach (IrWork w in ir.Works)
            {
                string sid = safeStId(w.Id);
                if (!resolvedCallsByWork[w.Id].IsEmpty && ShouldEmitWork(tokenPlan, productSinkWorks, productScrapWorks, w.Id))
                {
                    // With calls the completion of a zero-duration work also waits for them; the
                    // block re-evaluates CALLS_DONE after dispatch and adds the token effects.
                    EmitWorkBlock(ir, compileGuard, tokenPlan, sb, productSinkWorks, productScrapWorks, forkPeersBySink, needTokenSpecs, resolvedCallsByWork, canTailSet, w);
                }
                else if (ShouldEmitWork(tokenPlan, productSinkWorks, productScrapWorks, w.Id))
                {
                    EmitWorkTokenDeclarations(ir, tokenPlan, sb, productSinkWorks, productScrapWorks, forkPeersBySink, needTokenSpecs, "", w, false, null);
                }
            }
            EmitExplicitResets(ir, sb);
            EmitOutputIntents(ir, sb, resolvedCallsByWork, hasV2Calls, canTailSet);
        }

        /// <summary>
        /// Works with a timed normal action get the tail block (NORM_DONE_NOW, TAIL_ACTIVE); the
        /// set is the same predicate the declarations use.
        /// </summary>
        internal static FSharpSet<string> TailWorkIds(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, bool hasV2Calls)
        {
            HashSet<string> ids = new HashSet<string>(StringComparer.Ordinal);
            foreach (IrWork w in ir.Works)
            {
                if (NeedsNormal(ir, resolvedCallsByWork, hasV2Calls, w))
                {
                    ids.Add(w.Id);
                }
            }
            return new FSharpSet<string>(ids);
        }

        /// <summary>
        /// Every NEXT register starts the scan equal to its committed value, so a work no stage
        /// touches keeps its state through the B5 commit.
        /// </summary>
        internal static void EmitNextStateSeed(ControlProjectIr ir, StringBuilder sb, bool needTokenSpecs)
        {
            foreach (IrWork w in ir.Works)
            {
                string sid = safeStId(w.Id);
                sb.AppendLine($"W_{sid}_PHASE_NEXT := W_{sid}_PHASE_SNAP;");
                sb.AppendLine($"W_{sid}_ELAPSED_NEXT := W_{sid}_ELAPSED_MS;");
                sb.AppendLine($"W_{sid}_TOKEN_NEXT := W_{sid}_TOKEN_ROOT;");
                if (needTokenSpecs)
                {
                    sb.AppendLine($"W_{sid}_TOKEN_SPEC_NEXT := W_{sid}_TOKEN_SPEC;");
                }
                sb.AppendLine($"W_{sid}_DIRECT_START := FALSE;");
                sb.AppendLine($"W_{sid}_STARTED_ACCEPTED := FALSE;");
            }
        }

        /// <summary>
        /// A Going work advances its elapsed time by one scan and finishes once the duration has
        /// run out and all its calls have succeeded; a work with its own sensor input also needs the
        /// sensor to report, and so does a work a running call with its own sensor input observes.
        /// </summary>
        internal static void EmitTimerCompletion(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<string> canTailSet, IrWork w)
        {
            string sid = safeStId(w.Id);
            string sensorTerm = ClosedInitialGuard.workHasOwnSensorInput(w) ? $" AND W_{sid}_SENSOR_RAW" : "";
            // A running call with its own sensor input holds the work it observes until that
            // sensor reports.
            foreach (IrWork caller in ir.Works)
            {
                if (!ListModule.Exists<IrCallSpec>(FuncConvert.FromFunc<IrCallSpec, bool>(cb => cb.SensorInputAddressOpt != null), caller.CallBindings))
                {
                    continue;
                }
                int k = 0;
                foreach (Tuple<IrCallSpec, string, FSharpList<int>> call in resolveCallSpecs(ir, caller))
                {
                    string observed = call.Item1.ObserveWorkIdOpt == null ? call.Item2 : call.Item1.ObserveWorkIdOpt.Value;
                    if (call.Item1.SensorInputAddressOpt != null && string.Equals(observed, w.Id))
                    {
                        sensorTerm += $" AND (NOT (C_{safeStId(caller.Id)}_{k}_PHASE = 1) OR IO_CALL_IN_{safeStId(caller.Id)}_{k})";
                    }
                    k = k + 1;
                }
            }
            sb.AppendLine($"IF (W_{sid}_PHASE_SNAP = 1) THEN");
            sb.AppendLine($"    W_{sid}_ELAPSED_NEXT := W_{sid}_ELAPSED_MS + SCAN_DT_MS;");
            sb.AppendLine($"    IF (W_{sid}_ELAPSED_NEXT >= W_{sid}_DURATION_MS) AND W_{sid}_CALLS_DONE{sensorTerm} THEN");
            sb.AppendLine($"        W_{sid}_PHASE_NEXT := 2;");
            AppendDoneNowWithSkip(tokenPlan, sb, productSinkWorks, productScrapWorks, canTailSet, "        ", w.Id, sid);
            sb.AppendLine("    END_IF;");
            sb.AppendLine("END_IF;");
        }

        /// <summary>
        /// B2b: flow token snapshots, pairwise and zone mutexes, then edge and admission
        /// arbitration.
        /// </summary>
        internal static void EmitArbitration(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpMap<string, IrWork> worksById, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<string, int> flowExitSpecs, bool needTokenSpecs, FSharpList<Tuple<string, string>> flowSnapKeys, FSharpMap<Tuple<string, string>, string> flowSnapVarByKey, bool useFlowTokenSnap, FSharpFunc<IrEdgeGroup, int> edgeTieKey)
        {
            sb.AppendLine("(* B2b: Token snapshots, mutexes & batch arbitration *)");
            FSharpList<string> anyTerms = ListModule.Map<IrWork, string>(WorkTokenRootCondition.Default, ir.Works);
            sb.AppendLine($"ANY_TOKEN_SNAP := {(anyTerms.IsEmpty ? "FALSE" : string.Join(" OR ", anyTerms))};");
            if (useFlowTokenSnap)
            {
                foreach (Tuple<string, string> key in flowSnapKeys)
                {
                    FSharpList<string> flowTerms = ListModule.Map<IrWork, string>(WorkTokenRootGuard.Default, ListModule.Filter<IrWork>(new WorkFlowMatcher2(key.Item1, key.Item2), ir.Works));
                    sb.AppendLine($"{flowSnapVarByKey[key]} := {(flowTerms.IsEmpty ? "FALSE" : string.Join(" OR ", flowTerms))};");
                }
            }
            EmitMutexLogic(ir, sb, worksById, true);
            EmitControlLogic(ir, tokenPlan, sb, worksById, productFlows, flowExitSpecs, needTokenSpecs, flowSnapVarByKey, useFlowTokenSnap, edgeTieKey, true);
            foreach (IrEdgeGroup g in ir.Edges)
            {
                EmitEdgeWhenTokenPlanned(tokenPlan, sb, worksById, g);
            }
        }

        /// <summary>
        /// A transfer edge of a product flow that fires hands the token over as the scan kernel
        /// does: the root (and spec) of the first source holding one goes to every non-exit
        /// target, the sources give theirs up, and an exit target counts an exit.
        /// </summary>
        internal static void EmitTokenHandover(StringBuilder sb, FSharpMap<string, IrWork> worksById, FSharpSet<Tuple<string, string>> productFlows, bool needTokenSpecs, string indent, IrEdgeGroup g)
        {
            if (!g.IsTransfer || g.IsSelfCycle || !ListModule.Exists<EndpointItem>(FuncConvert.FromFunc<EndpointItem, bool>(s => worksById.ContainsKey(s.Ref) && productFlows.Contains(Tuple.Create(worksById[s.Ref].SystemName, worksById[s.Ref].FlowName))), g.Sources))
            {
                return;
            }
            string first = safeStId(GetSortedSources(g).Head.Ref);
            string tok = EdgeHasReplica(g) ? $"E_{g.EdgeIndex}_REP_TOK" : $"W_{first}_TOKEN_ROOT";
            string spec = EdgeHasReplica(g) ? $"E_{g.EdgeIndex}_REP_SPEC" : $"W_{first}_TOKEN_SPEC";
            foreach (EndpointItem t in g.Targets)
            {
                if (t.Role.Equals(EndpointRole.ExitRole))
                {
                    sb.AppendLine($"{indent}IF {tok} > 0 THEN EXIT_COUNT := EXIT_COUNT + 1; END_IF;");
                    continue;
                }
                sb.AppendLine($"{indent}W_{safeStId(t.Ref)}_TOKEN_NEXT := {tok};");
                if (needTokenSpecs)
                {
                    sb.AppendLine($"{indent}W_{safeStId(t.Ref)}_TOKEN_SPEC_NEXT := {spec};");
                }
            }
            foreach (EndpointItem s in g.Sources)
            {
                sb.AppendLine($"{indent}W_{safeStId(s.Ref)}_TOKEN_NEXT := 0;");
                if (needTokenSpecs)
                {
                    sb.AppendLine($"{indent}W_{safeStId(s.Ref)}_TOKEN_SPEC_NEXT := 0;");
                }
            }
        }

        /// <summary>
        /// B3 start freeze: a work whose start gate holds goes Going with a fresh execution id and
        /// its call slots cleared; a zero-duration work without calls, sensor or IR objection
        /// finishes in the same scan.
        /// </summary>
        internal static void EmitStartFreeze(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<string> canTailSet, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> calls, IrWork w)
        {
            string sid = safeStId(w.Id);
            sb.AppendLine($"W_{sid}_STARTED_ACCEPTED := {BuildStartGate(sid)};");
            sb.AppendLine($"IF W_{sid}_STARTED_ACCEPTED THEN");
            sb.AppendLine($"    W_{sid}_PHASE_NEXT := 1;");
            sb.AppendLine($"    W_{sid}_ELAPSED_NEXT := 0;");
            sb.AppendLine($"    W_{sid}_EXEC_ID := W_{sid}_EXEC_ID + 1;");
            sb.AppendLine($"    W_{sid}_INITIAL_FINISHED := FALSE;");
            for (int k = 0; k < calls.Length; k++)
            {
                sb.AppendLine($"    C_{sid}_{k}_PHASE := 0;");
            }
            if (calls.IsEmpty && !ClosedInitialGuard.workHasOwnSensorInput(w) && !ClosedInitialGuard.workForbidsZeroScanInstantCompleteWithIr(ir, w))
            {
                sb.AppendLine($"    IF (W_{sid}_DURATION_MS <= 0) THEN");
                sb.AppendLine($"        W_{sid}_PHASE_NEXT := 2;");
                AppendDoneNow(tokenPlan, sb, productSinkWorks, productScrapWorks, canTailSet, "        ", w.Id, sid);
                sb.AppendLine("    END_IF;");
            }
            sb.AppendLine("END_IF;");
        }

        /// <summary>
        /// A Going caller issues call slot k once the slot is unissued, its predecessor calls have
        /// succeeded, the target is Ready, its passive peers are idle (as ReservedTargetCheck judges
        /// them: not Going, started or in their tail, and holding no latch or output the resource
        /// cannot hand over), its mutex peers leave the mutex free (MutexPeerMapper) and none starts
        /// this scan, and the call's own guard holds; the target starts and the slot records
        /// its execution ids (the command's only where the closed flow declares it).
        /// </summary>
        internal static void EmitCallDispatch(ControlProjectIr ir, FSharpFunc<IrWork, FSharpFunc<IrCallSpec, string>> compileCallGuard, FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpMap<string, IrWork> worksById, FSharpMap<string, string> productKindByCmd, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> calls, FSharpFunc<IrWork, FSharpFunc<FSharpFunc<string, string>, FSharpFunc<FSharpOption<FSharpFunc<string, string>>, string>>> renderWhen, FSharpFunc<IrWork, FSharpFunc<FSharpFunc<string, string>, FSharpFunc<FSharpOption<FSharpFunc<string, string>>, string>>> renderWhile, IrWork w, int only = -1)
        {
            string sid = safeStId(w.Id);
            int idxC = 0;
            foreach (Tuple<IrCallSpec, string, FSharpList<int>> call in calls)
            {
                if (only >= 0 && idxC != only) { idxC = idxC + 1; continue; }
                IrCallSpec cs = call.Item1;
                string targetWid = call.Item2;
                string tsid = safeStId(targetWid);
                IrWork tw = worksById[targetWid];
                string obsWid = cs.ObserveWorkIdOpt == null ? targetWid : cs.ObserveWorkIdOpt.Value;
                FSharpOption<string> productOpt = MapModule.TryFind<string, string>(targetWid, productKindByCmd);
                List<string> parts = new List<string>();
                parts.Add($"(W_{sid}_PHASE_NEXT = 1)");
                parts.Add($"(C_{sid}_{idxC}_PHASE = 0)");
                foreach (int p in call.Item3)
                {
                    parts.Add($"(C_{sid}_{p}_PHASE = 2)");
                }
                parts.Add($"(W_{tsid}_PHASE_NEXT = 0)");
                foreach (IrWork peer in PassiveSystemResources.peers(ir, targetWid))
                {
                    string psid = safeStId(peer.Id);
                    string hold = PassiveSystemResources.allowsHoldHandoff(ir, targetWid, peer.Id) ? "" : $" AND NOT W_{psid}_LATCH_MEM AND NOT W_{psid}_OUTPUT_INTENT";
                    parts.Add($"((W_{psid}_PHASE_SNAP <> 1) AND (W_{psid}_PHASE_NEXT <> 1) AND NOT W_{psid}_TAIL_SNAP{hold})");
                }
                foreach (string peer in ListModule.Choose<IrMutex, string>(new MutexTargetFilter(targetWid), ir.Mutexes)) parts.Add($"{MutexPeerMapper.Instance.Invoke(peer)} AND (W_{safeStId(peer)}_PHASE_NEXT <> 1)");
                parts.Add($"({compileCallGuard.Invoke(w).Invoke(cs)})");
                if (cs.WhileExpr != null)
                {
                    GuardEnvironment callEnv = ClosedInitialGuard.environment(ir);
                    parts.Add($"({emitFiniteStGuard(ir, callEnv, sid, cs.CallId, ClosedInitialGuard.requireCallWhileGuardProgram(callEnv, w, cs))})");
                }
                // Without a token plan the target's guards read no token field: its own WHEN_OK / WHILE_OK hold the call.
                if (tw.WhenExpr != null)
                {
                    parts.Add(tokenPlan == null ? $"W_{tsid}_WHEN_OK" : $"({BuildTokenGuard(ir, tokenPlan, sid, tsid, tw, productOpt, renderWhen)})");
                }
                if (tw.WhileExpr != null)
                {
                    parts.Add(tokenPlan == null ? $"W_{tsid}_WHILE_OK" : $"({BuildTokenGuard(ir, tokenPlan, sid, tsid, tw, productOpt, renderWhile)})");
                }
                parts.Add("GLOBAL_GATE_SNAP");
                sb.AppendLine($"IF {string.Join(" AND ", parts)} THEN");
                sb.AppendLine($"    W_{tsid}_DIRECT_START := TRUE;");
                sb.AppendLine($"    W_{tsid}_PHASE_NEXT := 1;");
                sb.AppendLine($"    W_{tsid}_ELAPSED_NEXT := 0;");
                sb.AppendLine($"    W_{tsid}_EXEC_ID := W_{tsid}_EXEC_ID + 1;");
                sb.AppendLine($"    C_{sid}_{idxC}_TGT_EXEC := W_{tsid}_EXEC_ID;");
                if (string.Equals(ir.LanguageVersion, "ds2/v2"))
                {
                    sb.AppendLine($"    C_{sid}_{idxC}_CMD_EXEC := W_{sid}_EXEC_ID;");
                }
                sb.AppendLine($"    C_{sid}_{idxC}_PHASE := 1;");
                if (tokenPlan != null && productOpt == null)
                {
                    AppendTokenAssignments(sb, targetWid, sid, obsWid, tsid, safeStId(obsWid), tokenPlan.Value, null);
                }
                sb.AppendLine("END_IF;");
                idxC = idxC + 1;
            }
        }

        /// <summary>
        /// An explicit reset needs every source started this scan; a token reset (a reset group
        /// that is no self-cycle) needs any one of them. Finished targets go back to Ready, and so
        /// do the Finished sources of a reset group that fired this scan (of a transfer group, those
        /// that held no part) and the Finished peer of a mutex side started this scan (the mutex
        /// peer reset).
        /// </summary>
        internal static void EmitExplicitResets(ControlProjectIr ir, StringBuilder sb)
        {
            foreach (IrEdgeGroup g in ir.Edges)
            {
                foreach (EndpointItem s in (g.IsReset || g.IsTransfer) && !g.IsExplicitReset ? g.Sources : FSharpList<EndpointItem>.Empty)
                {
                    string ssid = safeStId(s.Ref);
                    string noPart = g.IsReset ? "" : $" AND (W_{ssid}_TOKEN_ROOT <= 0)";
                    sb.AppendLine($"IF E_{g.EdgeIndex}_FIRE AND (W_{ssid}_PHASE_NEXT = 2){noPart} THEN W_{ssid}_PHASE_NEXT := 0; W_{ssid}_ELAPSED_NEXT := 0; W_{ssid}_RESET_SIG := TRUE; END_IF;");
                }
                if (!(g.IsExplicitReset || g.IsReset) || g.Sources.IsEmpty)
                {
                    continue;
                }
                FSharpList<string> starts = ListModule.Map<EndpointItem, string>(StartedAcceptedKeyBuilder.Instance, g.Sources);
                string cond = g.IsReset && !g.IsSelfCycle ? string.Join(" OR ", starts) : string.Join(" AND ", starts);
                foreach (EndpointItem t in ListModule.Filter<EndpointItem>(NonExitEndpointFilter.Instance, g.Targets))
                {
                    string tsid = safeStId(t.Ref);
                    sb.AppendLine($"IF ({cond}) AND (W_{tsid}_PHASE_NEXT = 2) THEN W_{tsid}_PHASE_NEXT := 0; W_{tsid}_ELAPSED_NEXT := 0; W_{tsid}_RESET_SIG := TRUE; END_IF;");
                }
            }
            foreach (IrMutex m in ir.Mutexes)
            {
                foreach (Tuple<string, string> pair in new[] { Tuple.Create(safeStId(m.Left), safeStId(m.Right)), Tuple.Create(safeStId(m.Right), safeStId(m.Left)) })
                {
                    sb.AppendLine($"IF (W_{pair.Item1}_STARTED_ACCEPTED OR W_{pair.Item1}_DIRECT_START) AND (W_{pair.Item2}_PHASE_NEXT = 2) THEN W_{pair.Item2}_PHASE_NEXT := 0; W_{pair.Item2}_ELAPSED_NEXT := 0; W_{pair.Item2}_RESET_SIG := TRUE; END_IF;");
                }
            }
        }

        /// <summary>
        /// B4: output intent per work. A pulse work drives a bounded pulse, a latch work keeps its
        /// output through Finish until unlatched, a timed normal work runs its tail, and any other
        /// work drives while Going.
        /// </summary>
        internal static void EmitOutputIntents(ControlProjectIr ir, StringBuilder sb, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, bool hasV2Calls, FSharpSet<string> canTailSet)
        {
            sb.AppendLine("(* B4: Output intent *)");
            foreach (IrWork w in ir.Works)
            {
                string sid = safeStId(w.Id);
                bool latch = NeedsLatch(ir, resolvedCallsByWork, hasV2Calls, w);
                int pulseMs = PulseDurationMs(ir, w);
                if (pulseMs > 0)
                {
                    WritePulseBlock(sb, sid, pulseMs);
                }
                else if (canTailSet.Contains(w.Id))
                {
                    int t = NormalDurationMs(ir, w);
                    AppendWorkLogic(sb, sid, t > 0 ? t : 0);
                }
                else
                {
                    sb.AppendLine($"W_{sid}_OUTPUT_INTENT := (W_{sid}_PHASE_NEXT = 1) AND W_{sid}_WHILE_OK AND GLOBAL_GATE_SNAP{BuildPulseGuard(ir, resolvedCallsByWork, w, sid, false)};");
                }
                if (latch)
                {
                    AppendLatchRules(sb, sid);
                    sb.AppendLine($"W_{sid}_LATCH_MEM := ((W_{sid}_PHASE_NEXT = 1) OR ((W_{sid}_PHASE_NEXT = 2) AND W_{sid}_LATCH_MEM)) AND NOT W_{sid}_UNLATCH_AUTH;");
                    sb.AppendLine($"IF W_{sid}_LATCH_MEM AND NOT W_{sid}_LATCH_BLOCKED THEN W_{sid}_OUTPUT_INTENT := W_{sid}_LATCH_BASE_PERMIT; W_{sid}_EVER_DRIVEN := W_{sid}_EVER_DRIVEN OR W_{sid}_LATCH_BASE_PERMIT; END_IF;");
                    sb.AppendLine($"W_{sid}_PREV_LATCH_PERMIT := W_{sid}_LATCH_BASE_PERMIT;");
                }
                // The fault kill-switch applies whatever the action policy.
                sb.AppendLine($"IF W_{sid}_FAULT_HS01 OR W_{sid}_FAULT_HS02 OR W_{sid}_FAULT_HS03 OR W_{sid}_FAULT_HS04 OR W_{sid}_REJECT_GATE THEN W_{sid}_OUTPUT_INTENT := FALSE; END_IF;");
            }
        }
    }
}
