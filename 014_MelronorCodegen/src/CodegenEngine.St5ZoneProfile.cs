/*
 * Builds one Structured Text PROGRAM, as a string, from a ControlProjectIr. It first derives
 * product, flow and call tables from the IR. It then writes a VAR block with global, API,
 * per-work, per-call, per-edge and per-mutex variables and their initial values. After that it
 * writes the scan body in barrier order: input snapshot and fault flags, global gate and API
 * starts, token seeding, guard evaluation, the execution zones (delegated to one of two emitters),
 * state commit, output commit and the scan counter. Every variable the body or the helpers use
 * must be declared under the same condition, so each declaration gate is repeated with the same
 * predicate where the body refers to that variable.
 */
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// The three guard functions are curried: each takes a work, a flag and an optional
        /// expression, and returns an ST expression string. initialGuard produces the
        /// declaration-time initial values. compileGuard produces the per-scan assignments.
        /// compileCallGuard is only passed on to the execution-zone emitters. The flag is true for
        /// WHEN and WHILE and false for SKIP_WHEN. A null tokenPlan is the F# None and turns off
        /// token register declarations.
        /// </summary>
        internal static string generateSt5ZoneProfile(ControlProjectIr ir, string targetProfile, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> initialGuard, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> compileGuard, FSharpFunc<IrWork, FSharpFunc<IrCallSpec, string>> compileCallGuard, FSharpOption<StTokenPlan> tokenPlan)
        {
            // A single builder collects all output and is handed to every Emit helper, so text
            // appears in the order the calls are made.
            StringBuilder sb = new StringBuilder();
            string projectName = ir.ProjectName;
            int scanPeriodMs = ir.ScanPeriodMs;
            // An ordinal exact match on "ds2/v2" enables closed-flow output: CMD_EXEC, per-call
            // IO, API boundary variables, the direct-call emitter path and the API output commit.
            bool hasClosedFlow = string.Equals(ir.LanguageVersion, "ds2/v2");
            // Map.ofList keeps the last entry for a repeated key, so a duplicated work id resolves
            // to the later work in ir.Works.
            FSharpMap<string, IrWork> workMap = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByIdTuple.Instance, ir.Works));
            FSharpMap<string, string> irProductKindByCmd = ClosedInitialGuard.productKindOfCommandWork(ir);
            FSharpMap<string, int> irProductSpecByCmd = ClosedInitialGuard.productSpecOfCommandWork(ir);
            FSharpSet<string> irProductCompleteSinks = ClosedInitialGuard.productCompleteSinkWorks(ir);
            FSharpSet<string> irProductScrapSinks = ClosedInitialGuard.productScrapSinkWorks(ir);
            FSharpSet<Tuple<string, string>> irProductFlows = ClosedInitialGuard.productFlows(ir);
            FSharpMap<string, FSharpList<string>> irForkPeersBySink = ClosedInitialGuard.forkReachablePeerWorksBySink(ir);
            FSharpMap<string, int> flowExitProductSpec = ClosedInitialGuard.flowExitProductSpec(ir);
            // This is true when any product kind, complete sink, scrap sink or product flow
            // exists. It controls the NEXT_TOKEN_ID declaration and forces declareOverflow.
            bool hasProductCellSupervisor = !(irProductKindByCmd.IsEmpty && irProductCompleteSinks.IsEmpty && irProductScrapSinks.IsEmpty) || !irProductFlows.IsEmpty;
            // When either spec table is non-empty, every work gets TOKEN_SPEC variables, every
            // replica edge gets REP_SPEC and REP_PRIO, and B5 commits TOKEN_SPEC.
            bool hasProductMixedPortEmission = !irProductSpecByCmd.IsEmpty || !flowExitProductSpec.IsEmpty;
            // This builds one list of resolved calls per key. The per-work declaration loop later
            // indexes the map by w.Id, and that indexer throws if a work id is missing.
            FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> workDirectCalls = MapModule.OfList<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>(ListModule.Map<IrWork, Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>>(new WorkCallSpecResolver(ir), ir.Works));
            // This decides which execution emitter runs at B2. It also feeds NeedsLatch,
            // NeedsPulse and NeedsNormal, so it affects which per-work variables exist.
            bool hasClosedDirectCall = hasClosedFlow && ListModule.Exists<IrWork>(new WorkHasResolvedCalls2(workDirectCalls), ir.Works);

            // This filter closes over the call table and the closed-direct-call flag. The
            // resulting id set is only handed to the execution emitters.
            FSharpFunc<IrWork, bool> workHasV2Calls = new WorkFilterWithV2Calls(ir, workDirectCalls, hasClosedDirectCall);
            FSharpList<string> v2CallWorkIdList = ListModule.Map<IrWork, string>(WorkIdSelector.Instance, ListModule.Filter<IrWork>(workHasV2Calls, ir.Works));
            FSharpSet<string> v2CallWorkIds = new FSharpSet<string>(v2CallWorkIdList);
            FSharpFunc<IrEdgeGroup, bool> edgeNeedsRepPrio = EdgeGroupFilter.Instance;

            // The two render closures share the IR and token plan and are passed only to the
            // direct-call emitter.
            FSharpFunc<IrWork, FSharpFunc<FSharpFunc<string, string>, FSharpFunc<FSharpOption<FSharpFunc<string, string>>, string>>> cellSnkStVal = new WorkRenderClosure(ir, tokenPlan);
            FSharpFunc<IrWork, FSharpFunc<FSharpFunc<string, string>, FSharpFunc<FSharpOption<FSharpFunc<string, string>>, string>>> cellSnkStVal1 = new WorkRenderAltClosure(ir, tokenPlan);

            // Distinct keeps the first occurrence of each pair in work order. That order fixes
            // both the naming sequence below and the order of the BOOL declarations.
            FSharpList<Tuple<string, string>> argNameCond = ListModule.Distinct<Tuple<string, string>>(ListModule.Map<IrWork, Tuple<string, string>>(ApiPairSelector.Instance, ir.Works));
            // The set is shared mutable state for UniqueTokenNamer. Ordinal comparison treats
            // names that differ only in case as distinct.
            HashSet<string> usedTokenNames = new HashSet<string>(StringComparer.Ordinal);
            // List.map runs in list order and the namer adds to the shared set as it goes, so
            // which pair gets a bare or a disambiguated name depends on the pair's position in
            // argNameCond.
            FSharpMap<Tuple<string, string>, string> argNameLookup = MapModule.OfList<Tuple<string, string>, string>(ListModule.Map<Tuple<string, string>, Tuple<Tuple<string, string>, string>>(new UniqueTokenNamer(usedTokenNames), argNameCond));

            // For example, a non-closed IR with no product data and a single distinct pair gives
            // false and declares no pair variables; two distinct pairs give true.
            bool declareOverflow = hasClosedFlow || hasProductCellSupervisor || argNameCond.Length >= 2;

            // Compose ST preamble
            sb.AppendLine("(* ======================================================================== *)");
            // The banner is an ST comment and only reports the target, project and scan period; it
            // has no effect on execution.
            sb.AppendLine($"(* MELRONOR v1 5-Zone Structured Text (F# Core Spine) — Target: {targetProfile} *)");
            sb.AppendLine($"(* Project: {projectName} | ScanPeriod: {scanPeriodMs}ms | Schema: melronor-ir/1.0 *)");
            sb.AppendLine("(* ======================================================================== *)");
            // The project name goes through safeAsciiPouName here, whereas all other identifiers
            // use safeStId.
            sb.AppendLine($"PROGRAM {safeAsciiPouName(projectName)}");
            sb.AppendLine("VAR");
            // The configured scan period becomes the literal initializer; for example, 10 produces
            // "SCAN_DT_MS : DINT := 10;".
            sb.AppendLine($"    SCAN_DT_MS : DINT := {scanPeriodMs};");
            // GLOBAL_GATE_SNAP starts TRUE. The body reassigns it at B1 from
            // MODE_DRIVE_PERMITS_SNAP, which is declared TRUE and is not written anywhere in this
            // program.
            sb.AppendLine("    GLOBAL_GATE_SNAP : BOOL := TRUE;");
            sb.AppendLine("    SCAN_IDX : DINT := 0;");
            sb.AppendLine("    ADM_PICKED : BOOL := FALSE;");
            sb.AppendLine("    EDGE_PICKED : BOOL := FALSE;");
            sb.AppendLine("    ZM_PICKED : BOOL := FALSE;");
            sb.AppendLine("    ANY_TOKEN_SNAP : BOOL := FALSE;");

            // The lookup indexer cannot miss here, because argNameLookup was built from this same
            // argNameCond list.
            if (declareOverflow)
            {
                foreach (var pair in argNameCond)
                {
                    sb.AppendLine($"    {argNameLookup[pair]} : BOOL := FALSE;");
                }
            }

            // API boundary variables
            foreach (var api in ir.ApiRounds)
            {
                // The API name is built as SystemName_ApiName before sanitizing. The B1 loop
                // builds the identical string so that the CMD_IN names match.
                string safeApiName = safeStId($"{api.SystemName}_{api.ApiName}");
                sb.AppendLine($"    (* Inbound API Server Interface: {api.SystemName}.{api.ApiName} *)");
                sb.AppendLine($"    API_{safeApiName}_CMD_IN : BOOL := FALSE;");
                sb.AppendLine($"    API_{safeApiName}_BUSY_OUT : BOOL := FALSE;");
                sb.AppendLine($"    API_{safeApiName}_DONE_OUT : BOOL := FALSE;");
            }
            sb.AppendLine("    MODE_DRIVE_PERMITS_SNAP : BOOL := TRUE;");

            // Work control blocks
            int gIdx = 0;
            // Works are processed in ir.Works order. This order sets gIdx, which is passed as the
            // positional index to resolveWorkIoBinding.
            foreach (var w in ir.Works)
            {
                int i = gIdx;
                string safeWName = safeStId(w.Id);
                // Going maps to 1, Finish to 2 and anything else to 0, matching the ST comment on
                // PHASE. For example, an initial Finish work declares PHASE, PHASE_SNAP and
                // PHASE_NEXT all as 2.
                int phaseInt = w.InitialPhase.IsGoing ? 1 : (w.InitialPhase.IsFinish ? 2 : 0);
                string initFinished = w.InitialFinished ? "TRUE" : "FALSE";
                int workWatchdogMs = getWorkWatchdogMs(w);
                IoBindingEntry bindingEntry = resolveWorkIoBinding(ir, i, w.Id);
                ActionPolicy effectivePolicy = effectiveWorkActionPolicy(ir, w);

                sb.AppendLine($"    (* Work: {w.Id} [duration={w.DurationMs}ms, watchdog={workWatchdogMs}ms, action={effectivePolicy.PolicyName}] *)");
                // A blank or missing address adds nothing. A present address is only written
                // inside an ST comment after the declaration, not as an AT binding.
                string sensorAtComment = string.IsNullOrWhiteSpace(bindingEntry.SensorInputAddress) ? "" : $" (* AT {bindingEntry.SensorInputAddress} *)";
                string actuatorAtComment = string.IsNullOrWhiteSpace(bindingEntry.ActuatorOutputAddress) ? "" : $" (* AT {bindingEntry.ActuatorOutputAddress} *)";
                sb.AppendLine($"    IO_IN_{safeWName} : BOOL := FALSE;{sensorAtComment}");
                sb.AppendLine($"    IO_OUT_{safeWName} : BOOL := FALSE;{actuatorAtComment}");
                sb.AppendLine($"    W_{safeWName}_SENSOR_RAW : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_CHATTER_CNT : DINT := 0;");

                // Interlocks are resolved again per scan in the guard stage. The declaration-time
                // value below folds constants, while the per-scan version does not.
                FSharpList<Tuple<IrWork, IrInterlockSpec>> interlocks = IrSafetyInterlock.effectiveWorkInterlocks(ir, w);
                string whileGuardVal;
                // With no interlocks, the WHILE initializer is just initialGuard applied to the
                // optional WhileExpr.
                if (interlocks.IsEmpty)
                {
                    whileGuardVal = initialGuard.Invoke(w).Invoke(true).Invoke(w.WhileExpr);
                }
                else
                {
                    // A null WhileExpr is the F# None, which contributes no local part, so the
                    // combined list then holds only interlock strings.
                    FSharpList<string> localParts = w.WhileExpr == null
                        ? FSharpList<string>.Empty
                        : FSharpList<string>.Cons(initialGuard.Invoke(w).Invoke(true).Invoke(FSharpOption<string>.Some(w.WhileExpr.Value)), FSharpList<string>.Empty);
                    // Because interlocks is non-empty, combined always has at least one element,
                    // so ForAll cannot succeed on an empty list.
                    FSharpList<string> combined = ListModule.Append(localParts, ListModule.Map<Tuple<IrWork, IrInterlockSpec>, string>(new InterlockGuardFormatter(initialGuard), interlocks));
                    // If any part satisfies FalseStringTest, the whole conjunction becomes the
                    // literal FALSE. The other parts are then dropped from the initializer.
                    if (ListModule.Exists<string>(FalseStringTest.Instance, combined))
                    {
                        whileGuardVal = "FALSE";
                    }
                    else if (ListModule.ForAll<string>(TrueStringTest.Instance, combined))
                    {
                        whileGuardVal = "TRUE";
                    }
                    else
                    {
                        // Otherwise each part is mapped through ParenthesizeString and joined, so
                        // two parts A and B yield their mapped forms separated by " AND ".
                        whileGuardVal = string.Join(" AND ", ListModule.Map<string, string>(ParenthesizeString.Instance, combined));
                    }
                }
                // These initial guard values hold until the guard stage overwrites WHEN_OK,
                // SKIP_WHEN and WHILE_OK in the first scan.
                sb.AppendLine($"    W_{safeWName}_WHEN_OK : BOOL := {initialGuard.Invoke(w).Invoke(true).Invoke(w.WhenExpr)};");
                sb.AppendLine($"    W_{safeWName}_SKIP_WHEN : BOOL := {initialGuard.Invoke(w).Invoke(false).Invoke(w.SkipWhenExpr)};");
                sb.AppendLine($"    W_{safeWName}_WHILE_OK : BOOL := {whileGuardVal};");
                // PHASE, PHASE_SNAP and PHASE_NEXT start equal, so the B5 copy of PHASE_NEXT into
                // PHASE leaves the phase unchanged unless the execution zones write PHASE_NEXT.
                sb.AppendLine($"    W_{safeWName}_PHASE : INT := {phaseInt}; (* 0=Ready, 1=Going, 2=Finish *)");
                sb.AppendLine($"    W_{safeWName}_PHASE_SNAP : INT := {phaseInt};");
                sb.AppendLine($"    W_{safeWName}_PHASE_NEXT : INT := {phaseInt};");
                sb.AppendLine($"    W_{safeWName}_INITIAL_FINISHED : BOOL := {initFinished};");
                sb.AppendLine($"    W_{safeWName}_ELAPSED_MS : DINT := 0;");
                sb.AppendLine($"    W_{safeWName}_ELAPSED_NEXT : DINT := 0;");
                sb.AppendLine($"    W_{safeWName}_DURATION_MS : DINT := {ClosedInitialGuard.effectiveClosedDurationMs(w)};");
                sb.AppendLine($"    W_{safeWName}_WD_MS : DINT := {workWatchdogMs};");
                // EXEC_ID, PREV_EXEC_ID and EXEC_SNAP all start at 1 for an initially finished
                // work and at 0 otherwise. This keeps the first-scan comparison at B5 from seeing
                // a change.
                sb.AppendLine($"    W_{safeWName}_EXEC_ID : DINT := {(w.InitialFinished ? 1 : 0)};");
                sb.AppendLine($"    W_{safeWName}_PREV_EXEC_ID : DINT := {(w.InitialFinished ? 1 : 0)};");
                sb.AppendLine($"    W_{safeWName}_EXEC_SNAP : DINT := {(w.InitialFinished ? 1 : 0)};");
                sb.AppendLine($"    W_{safeWName}_PRE_ELIG : BOOL := FALSE;");
                // -1 marks "no eligibility scan recorded". B5 restores it whenever EXEC_ID moved
                // during the scan.
                sb.AppendLine($"    W_{safeWName}_ELIG_SCAN : DINT := -1;");
                sb.AppendLine($"    W_{safeWName}_ADM_PEND : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_ZM_CAND : BOOL := FALSE;");
                // The same NeedsLatch call gates LATCH_SNAP in B0. Changing one gate without the
                // other makes the ST refer to an undeclared variable.
                if (NeedsLatch(ir, workDirectCalls, hasClosedDirectCall, w))
                {
                    sb.AppendLine($"    W_{safeWName}_LATCH_SNAP : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_EVER_DRIVEN : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_PREV_LATCH_PERMIT : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_LATCH_RESUME_REQ : DINT := 0;");
                    sb.AppendLine($"    W_{safeWName}_BLOCK_GEN : DINT := 0;");
                    sb.AppendLine($"    W_{safeWName}_LATCH_RESUME_TOK : DINT := 0;");
                    sb.AppendLine($"    W_{safeWName}_SAME_LATCH_EPOCH : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_LATCH_BASE_PERMIT : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_LATCH_BLOCKED : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_VALID_LATCH_RESUME : BOOL := FALSE;");
                }
                sb.AppendLine($"    W_{safeWName}_PREV_PERMIT : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_TOKEN_ROOT : DINT := 0;");
                sb.AppendLine($"    W_{safeWName}_TOKEN_NEXT : DINT := 0;");
                // This gate matches the TOKEN_SPEC commit in B5, which uses the same flag.
                if (hasProductMixedPortEmission)
                {
                    sb.AppendLine($"    W_{safeWName}_TOKEN_SPEC : DINT := 0;");
                    sb.AppendLine($"    W_{safeWName}_TOKEN_SPEC_NEXT : DINT := 0;");
                }
                sb.AppendLine($"    W_{safeWName}_START_SIG : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_TRANSFER_CLAIMED : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_DIRECT_START : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_STARTED_ACCEPTED : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_ADMISSION_RESERVED : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_RESET_SIG : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_SELF_REARM : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_MUTEX_OK : BOOL := TRUE;");
                sb.AppendLine($"    W_{safeWName}_CALLS_DONE : BOOL := TRUE;");
                sb.AppendLine($"    W_{safeWName}_OUTPUT_INTENT : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_LATCH_MEM : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_UNLATCH_AUTH : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_TAIL_ACTIVE : BOOL := FALSE;");
                sb.AppendLine($"    W_{safeWName}_TAIL_SNAP : BOOL := FALSE;");
                // The pulse variables exist only for works that pass NeedsPulse. Any reference to
                // them must come from the emitters under the same test.
                if (NeedsPulse(ir, workDirectCalls, hasClosedDirectCall, w))
                {
                    sb.AppendLine($"    W_{safeWName}_PULSE_ON : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_PULSE_ELAPSED_MS : DINT := 0;");
                    sb.AppendLine($"    W_{safeWName}_PULSE_LOCKED : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_PULSE_EXP : BOOL := FALSE;");
                }
                // NeedsNormal also gates the per-scan reset of NORM_DONE_NOW in B0, so both uses
                // must stay on the same predicate.
                if (NeedsNormal(ir, workDirectCalls, hasClosedDirectCall, w))
                {
                    sb.AppendLine($"    W_{safeWName}_NORMAL_EVER_DRIVEN : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_TAIL_ELAPSED_MS : DINT := 0;");
                    sb.AppendLine($"    W_{safeWName}_NORM_DONE_NOW : BOOL := FALSE;");
                }
                // The ordinal prefix test on FlowName, combined with closed flow, is what adds the
                // API sensor and no-sensor action flags.
                if (hasClosedFlow && w.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal))
                {
                    sb.AppendLine($"    W_{safeWName}_API_SNS_IN : BOOL := FALSE;");
                    sb.AppendLine($"    W_{safeWName}_API_NOSNS_ACT : BOOL := FALSE;");
                }

                // 5-Way Sensor Fault Candidates
                sb.AppendLine($"    W_{safeWName}_FAULT_HS01 : BOOL := FALSE; (* Stuck-High Pre-Start *)");
                sb.AppendLine($"    W_{safeWName}_FAULT_HS02 : BOOL := FALSE; (* Dual-Sensor Short *)");
                sb.AppendLine($"    W_{safeWName}_FAULT_HS03 : BOOL := FALSE; (* Watchdog Timeout *)");
                sb.AppendLine($"    W_{safeWName}_FAULT_HS04 : BOOL := FALSE; (* Post-Finish Position Loss *)");
                sb.AppendLine($"    W_{safeWName}_REJECT_GATE : BOOL := FALSE; (* Ready Reject under blocked gate *)");

                // The call index k restarts at 0 for each work, giving names such as C_W_0_PHASE
                // and C_W_1_PHASE in the order of the work's resolved call list.
                FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> directCalls = workDirectCalls[w.Id];
                int k = 0;
                foreach (var call in directCalls)
                {
                    IrCallSpec callSpec = call.Item1;
                    sb.AppendLine($"    C_{safeWName}_{k}_PHASE : INT := 0; (* 0=Unissued, 1=Issued, 2=Completed *)");
                    sb.AppendLine($"    C_{safeWName}_{k}_TGT_EXEC : DINT := 0;");
                    if (hasClosedFlow)
                    {
                        sb.AppendLine($"    C_{safeWName}_{k}_CMD_EXEC : DINT := 0;");
                    }

                    if (hasClosedFlow)
                    {
                        // A None address (null) skips the IO declaration, so a call may have an
                        // output variable, an input variable, both or neither.
                        FSharpOption<string> outAddr = callSpec.ActuatorOutputAddressOpt;
                        if (outAddr != null)
                        {
                            sb.AppendLine($"    IO_CALL_OUT_{safeWName}_{k} : BOOL := FALSE; (* AT {outAddr.Value} *)");
                        }
                        FSharpOption<string> inAddr = callSpec.SensorInputAddressOpt;
                        if (inAddr != null)
                        {
                            sb.AppendLine($"    IO_CALL_IN_{safeWName}_{k} : BOOL := FALSE; (* AT {inAddr.Value} *)");
                        }
                    }
                    k = k + 1;
                }

                gIdx = gIdx + 1;
            }

            // Edge token controls
            foreach (var edge in ir.Edges)
            {
                // A multi-source edge gets one CONSUMED_EXEC slot per source position, and a
                // single-source edge gets one unsuffixed slot. The commit in B5 makes the same
                // split. The -1 start differs from every EXEC_ID start value of 0 or 1.
                if (edge.Sources.Length > 1)
                {
                    for (int j = 0; j < edge.Sources.Length; j++)
                    {
                        sb.AppendLine($"    E_{edge.EdgeIndex}_CONSUMED_EXEC_{j} : DINT := -1;");
                    }
                }
                else
                {
                    sb.AppendLine($"    E_{edge.EdgeIndex}_CONSUMED_EXEC : DINT := -1;");
                }
                if (EdgeNeedsHeteroCheck(tokenPlan, edge))
                {
                    sb.AppendLine($"    E_{edge.EdgeIndex}_HETERO_OK : BOOL := TRUE;");
                }
                if (EdgeHasReplica(edge))
                {
                    sb.AppendLine($"    E_{edge.EdgeIndex}_REP_IDX : DINT := 0;");
                    sb.AppendLine($"    E_{edge.EdgeIndex}_REP_TOK : DINT := 0;");
                    if (hasProductMixedPortEmission)
                    {
                        sb.AppendLine($"    E_{edge.EdgeIndex}_REP_SPEC : DINT := 0;");
                        // REP_PRIO starts at 2, the same initial value used for TMP_REP_PRIO.
                        sb.AppendLine($"    E_{edge.EdgeIndex}_REP_PRIO : DINT := 2;");
                    }
                }
                sb.AppendLine($"    E_{edge.EdgeIndex}_FIRE : BOOL := FALSE;");
                // Explicit-reset edges get no BASE_OK, ELIG_KEY, PEND or FEASIBLE variables, and
                // B5 skips them when recording consumption.
                if (!edge.IsExplicitReset)
                {
                    sb.AppendLine($"    E_{edge.EdgeIndex}_BASE_OK : BOOL := FALSE;");
                    sb.AppendLine($"    E_{edge.EdgeIndex}_ELIG_KEY : DINT := 0;");
                    sb.AppendLine($"    E_{edge.EdgeIndex}_PEND : BOOL := FALSE;");
                    sb.AppendLine($"    E_{edge.EdgeIndex}_FEASIBLE : BOOL := FALSE;");
                }
            }

            // Shared whole-resource zone mutexes.
            for (int i = 0; i < ir.ZoneMutexes.Length; i++)
            {
                // Mutexes are identified only by their position in ir.ZoneMutexes, so reordering
                // that list renames the counters.
                sb.AppendLine($"    ZM_{i}_ACTIVE : DINT := 0;");
            }

            sb.AppendLine("    EXIT_COUNT : DINT := 0;");
            if (hasProductCellSupervisor)
            {
                // Token ids handed out by the supervisor start from 101.
                sb.AppendLine("    NEXT_TOKEN_ID : DINT := 101;");
            }
            // TMP_REP_PRIO is declared only if mixed-port emission is on and at least one edge
            // passes EdgeGroupFilter.
            if (hasProductMixedPortEmission && ListModule.Exists<IrEdgeGroup>(edgeNeedsRepPrio, ir.Edges))
            {
                sb.AppendLine("    TMP_REP_PRIO : DINT := 2;");
            }
            // A non-null tokenPlan is Some, and only then are token registers declared.
            if (tokenPlan != null)
            {
                EmitTokenRegisterDeclarations(ir, tokenPlan, sb, workMap, irProductKindByCmd, null);
            }
            foreach (var w in ir.Works)
            {
                // ShouldEmitWork also gates the per-scan reset of DONE_NOW in B0, using the same
                // arguments.
                if (ShouldEmitWork(tokenPlan, irProductCompleteSinks, irProductScrapSinks, w.Id))
                {
                    sb.AppendLine($"    W_{safeStId(w.Id)}_DONE_NOW : BOOL := FALSE;");
                }
            }
            // END_VAR closes the single VAR block, so every variable the body or helpers use must
            // have been declared above.
            sb.AppendLine("END_VAR");
            sb.AppendLine();

            // Input snapshot & sensor fault decomposition
            sb.AppendLine("(* [BARRIER B0] InputSnapshot & 5-Way Sensor Fault Decomposition *)");
            foreach (var w in ir.Works)
            {
                string safeW = safeStId(w.Id);

                // TryPick returns the first Some in ir.Mutexes order, so a work with several mutex
                // entries is compared only with the first matching peer.
                FSharpOption<string> mutexPeerOpt = ListModule.TryPick<IrMutex, string>(new MutexTargetFilter(w.Id), ir.Mutexes);
                // Raw input and the phase, tail and exec snapshots are taken before any zone runs.
                // Later stages can therefore read start-of-scan values while the zones write the
                // NEXT registers.
                sb.AppendLine($"W_{safeW}_SENSOR_RAW := IO_IN_{safeW};");
                sb.AppendLine($"W_{safeW}_PHASE_SNAP := W_{safeW}_PHASE;");
                sb.AppendLine($"W_{safeW}_TAIL_SNAP := W_{safeW}_TAIL_ACTIVE;");
                sb.AppendLine($"W_{safeW}_EXEC_SNAP := W_{safeW}_EXEC_ID;");
                if (NeedsLatch(ir, workDirectCalls, hasClosedDirectCall, w))
                {
                    sb.AppendLine($"W_{safeW}_LATCH_SNAP := W_{safeW}_LATCH_MEM;");
                }
                if (ShouldEmitWork(tokenPlan, irProductCompleteSinks, irProductScrapSinks, w.Id))
                {
                    sb.AppendLine($"W_{safeW}_DONE_NOW := FALSE;");
                }
                if (NeedsNormal(ir, workDirectCalls, hasClosedDirectCall, w))
                {
                    sb.AppendLine($"W_{safeW}_NORM_DONE_NOW := FALSE;");
                }
                // Per-scan signals are reset to their declared defaults here. START_SIG must be
                // cleared before B1, because the API loop sets it after this point.
                sb.AppendLine($"W_{safeW}_START_SIG := FALSE;");
                sb.AppendLine($"W_{safeW}_TRANSFER_CLAIMED := FALSE;");
                sb.AppendLine($"W_{safeW}_RESET_SIG := FALSE;");
                sb.AppendLine($"W_{safeW}_SELF_REARM := FALSE;");
                sb.AppendLine($"W_{safeW}_MUTEX_OK := TRUE;");
                sb.AppendLine($"W_{safeW}_CALLS_DONE := TRUE;");
                sb.AppendLine($"W_{safeW}_UNLATCH_AUTH := FALSE;");
                sb.AppendLine($"W_{safeW}_ADMISSION_RESERVED := FALSE;");
                // HS01 is on when the work is Ready (phase 0) while its sensor already reads TRUE.
                sb.AppendLine($"W_{safeW}_FAULT_HS01 := (W_{safeW}_PHASE = 0) AND W_{safeW}_SENSOR_RAW;");
                if (mutexPeerOpt != null)
                {
                    string safePeer = safeStId(mutexPeerOpt.Value);
                    // With a mutex peer, HS02 is on when both works' raw inputs are TRUE in the
                    // same scan; the peer is read directly from IO_IN.
                    sb.AppendLine($"W_{safeW}_FAULT_HS02 := W_{safeW}_SENSOR_RAW AND IO_IN_{safePeer};");
                }
                else
                {
                    // Without a peer, HS02 is on when the work is Going, past its watchdog, and
                    // the sensor is off. For example, WD_MS 500, ELAPSED_MS 600 and the sensor
                    // FALSE give TRUE.
                    sb.AppendLine($"W_{safeW}_FAULT_HS02 := (W_{safeW}_PHASE = 1) AND (W_{safeW}_ELAPSED_MS > W_{safeW}_WD_MS) AND NOT W_{safeW}_SENSOR_RAW;");
                }
                // The strict greater-than means ELAPSED_MS equal to WD_MS does not raise HS03; for
                // example, 500 against 500 stays FALSE.
                sb.AppendLine($"W_{safeW}_FAULT_HS03 := (W_{safeW}_PHASE = 1) AND (W_{safeW}_ELAPSED_MS > W_{safeW}_WD_MS);");
                // HS04 needs CHATTER_CNT of 4 or more. CHATTER_CNT is not written anywhere in this
                // program body.
                sb.AppendLine($"W_{safeW}_FAULT_HS04 := W_{safeW}_CHATTER_CNT > 3;");
                // This runs before B1 reassigns GLOBAL_GATE_SNAP, so it uses the previous scan's
                // gate, or the initial TRUE on the first scan.
                sb.AppendLine($"W_{safeW}_REJECT_GATE := (NOT GLOBAL_GATE_SNAP) AND (W_{safeW}_PHASE = 0);");
            }
            sb.AppendLine();

            // Zone 1: Global Control sequence
            sb.AppendLine("(* [BARRIER B1] Zone 1 (Mode/Recovery) & Zone 2 (HMI/Display Consistency) *)");
            sb.AppendLine("GLOBAL_GATE_SNAP := MODE_DRIVE_PERMITS_SNAP;");
            foreach (var api in ir.ApiRounds)
            {
                string safeApiName = safeStId(api.SystemName + "_" + api.ApiName);
                string safeCmd = safeStId(api.CommandWorkId);
                // Several API rounds may name the same command work, and any active CMD_IN sets
                // its START_SIG.
                sb.AppendLine($"IF API_{safeApiName}_CMD_IN THEN W_{safeCmd}_START_SIG := TRUE; END_IF;");
            }

            // Token root seeding for product command works
            if (!irProductKindByCmd.IsEmpty)
            {
                // Only works present in the product kind table get a seeding block. A root is
                // seeded only while the work is Ready at snapshot time and has no positive token
                // root.
                foreach (var w in ir.Works)
                {
                    FSharpOption<string> productKindOpt = MapModule.TryFind<string, string>(w.Id, irProductKindByCmd);
                    if (productKindOpt != null)
                    {
                        string productKind = productKindOpt.Value;
                        string safeW = safeStId(w.Id);
                        sb.AppendLine($"IF (W_{safeW}_PHASE_SNAP = 0) AND (W_{safeW}_TOKEN_ROOT <= 0) THEN");
                        EmitTokenRootSeed(ir, tokenPlan, sb, "    ", w.Id, productKind);
                        sb.AppendLine("END_IF;");
                    }
                }
            }

            // Per-scan WHEN / SKIP_WHEN / WHILE guard evaluation
            foreach (var w in ir.Works)
            {
                string safeW = safeStId(w.Id);

                FSharpList<Tuple<IrWork, IrInterlockSpec>> interlocks = IrSafetyInterlock.effectiveWorkInterlocks(ir, w);
                string whileOkVal;
                if (interlocks.IsEmpty)
                {
                    // Unlike the declaration pass, the per-scan WHILE expression is not
                    // constant-folded. The local part is wrapped in parentheses and joined with
                    // the interlock parts using AND.
                    whileOkVal = compileGuard.Invoke(w).Invoke(true).Invoke(w.WhileExpr);
                }
                else
                {
                    FSharpList<string> localParts = w.WhileExpr == null
                        ? FSharpList<string>.Empty
                        : FSharpList<string>.Cons(string.Concat("(", compileGuard.Invoke(w).Invoke(true).Invoke(FSharpOption<string>.Some(w.WhileExpr.Value)), ")"), FSharpList<string>.Empty);
                    FSharpList<string> combined = ListModule.Append(localParts, ListModule.Map<Tuple<IrWork, IrInterlockSpec>, string>(new GuardedInterlockFormatter(compileGuard), interlocks));
                    whileOkVal = string.Join(" AND ", combined);
                }
                // These three assignments run after the snapshots and before B2, so the execution
                // zones see guards computed in this scan.
                sb.AppendLine($"W_{safeW}_WHEN_OK := {compileGuard.Invoke(w).Invoke(true).Invoke(w.WhenExpr)};");
                sb.AppendLine($"W_{safeW}_SKIP_WHEN := {compileGuard.Invoke(w).Invoke(false).Invoke(w.SkipWhenExpr)};");
                sb.AppendLine($"W_{safeW}_WHILE_OK := {whileOkVal};");
            }
            sb.AppendLine();

            // Zone 3: Execution Control
            sb.AppendLine("(* [BARRIER B2] Zone 3 (CallLedger, Timer Progression & Completion) *)");
            FSharpFunc<IrEdgeGroup, int> edgeIndexOf = EdgeIndexSelector.Instance;
            // The direct-call emitter also receives the two render closures. Both emitters get the
            // same builder and tables and append text that still sits inside the PROGRAM.
            if (hasClosedDirectCall)
            {
                EmitExecutionZonesWithDirectCalls(ir, compileGuard, compileCallGuard, tokenPlan, sb, workMap, irProductKindByCmd, irProductSpecByCmd, irProductCompleteSinks, irProductScrapSinks, irProductFlows, irForkPeersBySink, flowExitProductSpec, hasProductMixedPortEmission, workDirectCalls, hasClosedDirectCall, v2CallWorkIds, cellSnkStVal, cellSnkStVal1, argNameCond, argNameLookup, declareOverflow, edgeIndexOf, null);
            }
            else
            {
                EmitExecutionZones(ir, compileGuard, compileCallGuard, tokenPlan, sb, workMap, irProductKindByCmd, irProductSpecByCmd, irProductCompleteSinks, irProductScrapSinks, irProductFlows, irForkPeersBySink, flowExitProductSpec, hasProductMixedPortEmission, workDirectCalls, hasClosedDirectCall, v2CallWorkIds, argNameCond, argNameLookup, declareOverflow, edgeIndexOf, null);
            }
            sb.AppendLine();

            // State commit
            sb.AppendLine("(* [BARRIER B5] Atomic State Commit (WritePlan -> State) *)");
            // Consumption is recorded from EXEC_SNAP, the exec id taken in B0, so a fired edge
            // stores the source execution that was current at the start of the scan.
            foreach (var edge in ir.Edges)
            {
                if (edge.IsExplicitReset)
                {
                    continue;
                }
                int i = edge.EdgeIndex;
                if (edge.Sources.Length > 1)
                {
                    for (int j = 0; j < edge.Sources.Length; j++)
                    {
                        var src = edge.Sources[j];
                        string safeSrc = safeStId(src.Ref);
                        sb.AppendLine($"IF E_{i}_FIRE THEN E_{i}_CONSUMED_EXEC_{j} := W_{safeSrc}_EXEC_SNAP; END_IF;");
                    }
                }
                else
                {
                    // The single-source branch reads Sources.Head, so it assumes every edge has at
                    // least one source.
                    string safeLast = safeStId(edge.Sources.Head.Ref);
                    sb.AppendLine($"IF E_{i}_FIRE THEN E_{i}_CONSUMED_EXEC := W_{safeLast}_EXEC_SNAP; END_IF;");
                }
            }
            foreach (var w in ir.Works)
            {
                string safeW = safeStId(w.Id);
                // This copies the NEXT registers written by the zones into live state in one
                // place, so all works change phase, time and token together at the end of the
                // scan.
                sb.AppendLine($"W_{safeW}_PHASE := W_{safeW}_PHASE_NEXT;");
                sb.AppendLine($"W_{safeW}_ELAPSED_MS := W_{safeW}_ELAPSED_NEXT;");
                sb.AppendLine($"W_{safeW}_TOKEN_ROOT := W_{safeW}_TOKEN_NEXT;");
                if (hasProductMixedPortEmission)
                {
                    sb.AppendLine($"W_{safeW}_TOKEN_SPEC := W_{safeW}_TOKEN_SPEC_NEXT;");
                }
                // PREV_EXEC_ID takes the committed EXEC_ID before the next line compares EXEC_ID
                // with the start-of-scan snapshot.
                sb.AppendLine($"W_{safeW}_PREV_EXEC_ID := W_{safeW}_EXEC_ID;");
                // PREV_PERMIT records whether the work will be Going, with its WHILE guard, the
                // global gate and no watchdog fault, for use in the next scan.
                sb.AppendLine($"W_{safeW}_PREV_PERMIT := (W_{safeW}_PHASE_NEXT = 1) AND W_{safeW}_WHILE_OK AND GLOBAL_GATE_SNAP AND NOT W_{safeW}_FAULT_HS03;");
                // If the zones advanced EXEC_ID during this scan, the recorded eligibility scan is
                // cleared back to -1.
                sb.AppendLine($"IF W_{safeW}_EXEC_ID <> W_{safeW}_EXEC_SNAP THEN W_{safeW}_ELIG_SCAN := -1; END_IF;");
            }

            sb.AppendLine();
            sb.AppendLine("(* [BARRIER B6] Physical Output Commit & PulseCommitClock *)");
            foreach (var w in ir.Works)
            {
                string safeW = safeStId(w.Id);
                // Physical outputs are written only here, after state commit, so each output
                // changes at most once per scan and follows OUTPUT_INTENT.
                sb.AppendLine($"IO_OUT_{safeW} := W_{safeW}_OUTPUT_INTENT;");
            }

            if (hasClosedFlow)
            {
                // API BUSY and DONE outputs are driven only for closed-flow IR.
                EmitApiOutputs(ir, sb, workDirectCalls, null);
            }

            // SCAN_IDX is incremented last, so every stage in a scan sees the same index.
            sb.AppendLine("SCAN_IDX := SCAN_IDX + 1;");
            sb.AppendLine("END_PROGRAM");

            // AppendLine uses the platform newline; converting CRLF to LF gives the same text on
            // every platform. A lone CR is left as it is.
            return sb.ToString().Replace("\r\n", "\n");
        }
    }
}
