/*
 * Runs one simulation machine: it holds the compiled program, a plant machine and latest snapshot
 * per plant instance, the control state, a bounded event journal and the command and call queues,
 * and it builds each scan's control result from these. create checks the run and document identity
 * and builds a Machine; evaluateControl then takes exactly one of four paths: production policy,
 * assembly policy, call lifecycle, or plain control. The policy paths run observe, prepare, a fold
 * of root retirements, a candidate control evaluation, a guard map and a commit, in that order, so
 * the commit sees both the state before the scan and the candidate. The many small sealed classes
 * are F# function objects handed to ListModule, MapModule, SetModule and SeqModule to filter, map
 * and test plants, works, edges and call lifecycle entries. Most capture either nothing (and
 * expose a shared Instance) or the Machine, whose fields they read directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsRuntime
    {
        /// <summary>
        /// Computes the set of refs reachable from seen by following causal edges, repeating until
        /// a pass adds nothing. Each pass takes every edge with at least one source already in the
        /// set and adds all of that edge's targets. Example: edges A→B and B→C with seen {A}: the
        /// first pass gives {A,B}, the second {A,B,C}, the third adds nothing and {A,B,C} is
        /// returned. The set only grows and only by targets that appear in causalEdges, so the loop
        /// ends once every reachable target is in the set.
        /// </summary>
        internal static FSharpSet<string> ExpandReachableSources(
            FSharpList<IrEdgeGroup> causalEdges,
            FSharpSet<string> seen)
        {
            // Each pass recomputes its targets from the whole set rather than only from refs added
            // last pass, so a pass costs a scan of all edges.
            while (true)
            {
                FSharpList<string> targets =
                    ListModule.Collect<IrEdgeGroup, string>(
                        TargetRefsSelector.Instance,
                        ListModule.Filter<IrEdgeGroup>(
                            new SeenSourceEdgeMatcher(seen),
                            causalEdges));

                // Targets named by several edges collapse into one entry once they are in a set.
                FSharpSet<string> nextSeed =
                    new FSharpSet<string>(targets);

                // The union keeps every ref already seen; refs are never removed, which is what
                // makes the equality test below a valid stopping point.
                FSharpSet<string> next = seen + nextSeed;

                // Structural set equality: no new refs this pass means the closure is complete,
                // and the set from before the union is returned.
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpSet<string>>(
                        next,
                        seen))
                {
                    return seen;
                }
                else
                {
                    seen = next;
                    continue;
                }
            }
        }

        /// <summary>
        /// Builds a Machine for one run of a document. runId and documentKey must both contain a
        /// non-whitespace character; program is passed on as given.
        /// </summary>
        public static Machine create(
            SilsProgram program,
            string runId,
            string documentKey)
        {
            // A null, empty or whitespace-only value in either identity argument is rejected
            // before any machine state exists.
            if (string.IsNullOrWhiteSpace(runId) || string.IsNullOrWhiteSpace(documentKey))
            {
                throw new ArgumentException(
                    "Run/document identity required",
                    nameof(runId));
            }

            return new Machine(program, runId, documentKey);
        }

        [Serializable]
        public partial class Machine
        {
            /// <summary>
            /// Machine holds all mutable run state in plain fields that the helper closures below
            /// read and write directly; runId, program and documentKey are the values given to
            /// create.
            /// </summary>
            internal string runId;
            internal SilsProgram program;
            internal string documentKey;
            internal object syncRoot;
            /// <summary>
            /// One plant machine per plant instance id. PlantStepper steps the entry for each plant
            /// program by instance id, and UnknownPlantPredicate checks disturbance targets against
            /// these keys.
            /// </summary>
            internal FSharpMap<string, PlantIrRuntime.PlantMachine> plants;
            internal bool monitorEnabled;
            /// <summary>
            /// Decisions gathered during the current evaluateControl call; the buffer is cleared at
            /// the start of every call, so it never holds decisions from an earlier scan.
            /// </summary>
            internal List<ControlRuntimeDecision> monitorPending;
            internal FSharpList<ControlRuntimeDecision> monitorCommitted;
            /// <summary>
            /// Reset to zero together with monitorPending at the start of each evaluateControl
            /// call.
            /// </summary>
            internal int monitorDropped;
            internal int monitorCommittedDropped;
            internal FSharpOption<long> monitorRecordedScan;
            /// <summary>
            /// PLC step directives kept with their scan number; NewerThanObserverPredicate keeps
            /// only those whose scan is past an observer's last scan.
            /// </summary>
            internal Queue<PlcStepDirective> plcDirectiveHistory;
            internal int plcDirectivesDropped;
            internal FSharpOption<PlcInstructionObserver> plcObserverOpt;
            internal bool plcObserverAttempted;
            internal FSharpOption<Tuple<long, JsonObject>> plcLastObservedOverlay;
            internal SilsControlState control;
            /// <summary>
            /// Latest snapshot per plant instance id. inputs reads sensor outputs from it, stopped
            /// tests every entry, and evaluateControl hands it, with the previous map, to the
            /// production and assembly observers.
            /// </summary>
            internal FSharpMap<string, PlantSnapshot> devices;
            /// <summary>
            /// Must hold a value whenever program.Production is set, because the production path of
            /// evaluateControl reads .Value from it and then replaces it with the committed state.
            /// </summary>
            internal FSharpOption<SilsProductionState> productionState;
            /// <summary>
            /// Same rule as productionState, for program.AssemblyProduction and the assembly path.
            /// </summary>
            internal FSharpOption<SilsAssemblyState> assemblyProductionState;
            internal long sequence;
            /// <summary>
            /// Current scan number; it stamps journal events, input images and frames, and append
            /// derives event time from it.
            /// </summary>
            internal long scan;
            internal string status;
            internal FSharpOption<string> fault;
            internal bool failed;
            /// <summary>
            /// Journal in append order; an event's sequence number is its position counted from 1,
            /// and appendAt refuses to grow it past 1,000,000 events.
            /// </summary>
            internal List<SilsJournalEvent> journal;
            internal Dictionary<string, SilsCommandReceipt> receipts;
            internal Queue<string> pending;
            internal Dictionary<string, int> pendingLatchResumes;
            internal Queue<Tuple<string, string>> pendingLatchIds;
            internal Queue<SilsCallLifecycle.Command> callCommandQueue;
            internal Dictionary<string, SilsCallLifecycle.Command> queuedCallCommands;
            internal FSharpMap<string, SilsCallLifecycle.CommandReceipt> callCommandResults;
            internal FSharpOption<SilsFrame> lastFrame;
            internal FSharpMap<string, bool> sequenceProgress;
            /// <summary>
            /// Product binding id mapped to (scan, exec id) for confirmed products;
            /// ProductObservationBuilder reports membership, the scan from Item1 and the exec id
            /// from Item2.
            /// </summary>
            internal FSharpMap<string, Tuple<long, int>> confirmedProducts;
            internal string attemptId;

            public SilsProgram Program
            {
                get { return program; }
            }

            public string RunId
            {
                get { return runId; }
            }

            public string AttemptId
            {
                get { return attemptId; }
            }

            public bool Failed
            {
                get { return failed; }
            }

            /// <summary>
            /// Shorter overload that forwards with both optional arguments set to None (null is how
            /// F# represents None here).
            /// </summary>
            public SilsCommandReceipt Command(string id, string generation, string kind)
            {
                return Command(
                    id,
                    generation,
                    kind,
                    (FSharpOption<string>)null,
                    (FSharpOption<int>)null);
            }

            /// <summary>
            /// Maps a user-given target to a work id, trying three ways in order and stopping at
            /// the first that gives exactly one answer. Blank input gives None. Ambiguity at one
            /// step does not fail at once; it falls through to the next step, and None comes back
            /// only when no step yields a single work.
            /// </summary>
            internal FSharpOption<string> resolveWorkId(string target)
            {
                if (string.IsNullOrWhiteSpace(target))
                {
                    return null;
                }

                // Surrounding whitespace is dropped, so " Press " and "Press" resolve alike; the
                // comparisons that follow are exact and case-sensitive.
                string trimmed = target.Trim();

                // An exact work id known to the kernel wins outright, even if the same text would
                // also match some other work's qualified or source name.
                if (control.KernelState.works.ContainsKey(trimmed))
                {
                    return FSharpOption<string>.Some(trimmed);
                }

                // Second try: works whose qualified id, System.Flow.Source or Flow.Source form
                // equals the target; see QualifiedIdMatcher.
                FSharpList<IrWork> qualifiedMatches =
                    ListModule.Filter<IrWork>(
                        new QualifiedIdMatcher(trimmed),
                        program.Ir.Works);

                // Exactly one match is needed: a non-empty list whose tail is empty. Two works
                // sharing the same Flow.Source under different systems give two matches and fall
                // through.
                if (!qualifiedMatches.IsEmpty && qualifiedMatches.Tail.IsEmpty)
                {
                    return FSharpOption<string>.Some(qualifiedMatches.Head.Id);
                }

                // Last try: a bare source name, again accepted only when a single work carries it.
                FSharpList<IrWork> sourceMatches =
                    ListModule.Filter<IrWork>(
                        new SourceNameMatcher(trimmed),
                        program.Ir.Works);

                if (!sourceMatches.IsEmpty && sourceMatches.Tail.IsEmpty)
                {
                    return FSharpOption<string>.Some(sourceMatches.Head.Id);
                }

                return null;
            }

            /// <summary>
            /// Builds a frame from the machine's current fields; status and fault come from the
            /// caller rather than from the status and fault fields. The last argument is the
            /// journal length at the moment of the call.
            /// </summary>
            internal SilsFrame snapshot(string status, FSharpOption<string> fault)
            {
                return new SilsFrame(
                    runId,
                    attemptId,
                    documentKey,
                    program.ManifestSha256,
                    program.SourceHash,
                    scan,
                    sequence,
                    status,
                    fault,
                    control,
                    devices,
                    journal.Count);
            }

            /// <summary>
            /// Adds one journal event stamped with the current scan. The sequence number is the
            /// count before adding plus one, so numbers run 1, 2, 3 with no gaps while the journal
            /// is only appended to.
            /// </summary>
            internal void appendAt(string kind, string subject, string detail, long offset, long timeNs)
            {
                // The check comes before the add, so the journal can hold exactly 1,000,000
                // events; the call that would add the 1,000,001st throws and leaves the journal
                // unchanged.
                if (journal.Count >= 1000000)
                {
                    throw new InvalidOperationException(
                        "SILS_EEVENT_LIMIT: journal capacity exhausted");
                }

                journal.Add(
                    new SilsJournalEvent(
                        journal.Count + 1L,
                        scan,
                        kind,
                        subject,
                        detail,
                        offset,
                        timeNs));
            }

            /// <summary>
            /// Event time is derived from the scan number: scan × 10,000,000 ns. Example: scan 3
            /// gives 30,000,000 ns, so every event from one scan gets the same time and only offset
            /// tells them apart.
            /// </summary>
            internal void append(string kind, string subject, string detail, long offset)
            {
                appendAt(kind, subject, detail, offset, scan * 10000000L);
            }

            /// <summary>
            /// Builds the control input image by merging every device's sensor outputs into one
            /// channel map for the current scan.
            /// </summary>
            internal SilsInputImage inputs()
            {
                // Devices are visited in key order, and Map.ofList keeps the last value for a
                // repeated key, so if two plants report the same channel, the plant with the later
                // instance id wins.
                FSharpMap<string, PlantValue> sensorValues =
                    MapModule.OfList<string, PlantValue>(
                        ListModule.Collect<Tuple<string, PlantSnapshot>, Tuple<string, PlantValue>>(
                            SensorOutputLister.Instance,
                            MapModule.ToList<string, PlantSnapshot>(devices)));

                return new SilsInputImage(
                    runId,
                    program.ManifestSha256,
                    scan,
                    sensorValues);
            }

            /// <summary>
            /// Maps each program output port to its configured safe value, keyed as
            /// program.OutputPorts is keyed. A port without a safe value makes .Value on None
            /// throw, so every output port needs one for this call to succeed.
            /// </summary>
            internal FSharpMap<string, PlantValue> safeOutputs()
            {
                return MapModule.Map<string, PlantPort, PlantValue>(
                    SafePortValueSelector.Instance,
                    program.OutputPorts);
            }

            /// <summary>
            /// True when every device passes PlantReadyCheck: axes still, actuator outputs at their
            /// safe values, pneumatics settled and products stopped. With no devices it is true.
            /// </summary>
            internal bool stopped()
            {
                return MapModule.ForAll<string, PlantSnapshot>(
                    new PlantReadyCheck(this),
                    devices);
            }

            /// <summary>
            /// Runs one control evaluation and returns the commit to apply. If program.Production
            /// is set, the production path runs; otherwise, if program.AssemblyProduction is set,
            /// the assembly path; otherwise, if a call lifecycle is configured, the lifecycle
            /// evaluator with no requested starts; otherwise plain control. previousDevices is only
            /// read by the two policy paths, which compare it with devices to observe products.
            /// </summary>
            internal SilsControlCommit evaluateControl(
                FSharpList<SilsCallLifecycle.Command> commands,
                FSharpMap<string, int> latchResumes,
                bool gate,
                FSharpOption<string> terminalCause,
                FSharpMap<string, PlantSnapshot> previousDevices)
            {
                // Both buffers are reset before evaluation so the collector below only records
                // decisions made during this call.
                monitorPending.Clear();
                monitorDropped = 0;

                // When monitoring is on, a collector bound to this machine receives each runtime
                // decision; when off, None is passed and nothing is recorded.
                FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> monitor =
                    monitorEnabled
                        ? FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>>.Some(
                            (FSharpFunc<ControlRuntimeDecision, Unit>)new MonitorDecisionCollector(this))
                        : null;

                FSharpOption<SilsProductionPolicy> production = program.Production;
                FSharpOption<SilsAssemblyPolicy> assembly = program.AssemblyProduction;

                // Both policies present is rejected before any state changes, so exactly one
                // policy path can run per scan.
                if (production is not null)
                {
                    if (assembly is not null)
                    {
                        throw new InvalidOperationException(
                            "SILS_EASSEMBLY: conflicting production policies");
                    }

                    SilsProductionPolicy policy = production.Value;

                    // Step one: observe products by comparing the device snapshots before and
                    // after, starting from the stored production state.
                    SilsProductionObservation observation =
                        SilsProduction.observe(
                            policy,
                            program.Plants,
                            scan,
                            previousDevices,
                            devices,
                            productionState.Value);

                    // Step two: plan from the kernel before evaluation and the observed state,
                    // giving the roots to retire and the works whose start is requested.
                    SilsProductionB0Plan plan =
                        SilsProduction.prepare(
                            policy,
                            scan,
                            control.KernelState,
                            gate,
                            observation.state);

                    // Retirements are applied in list order, each on the result of the last; each
                    // one checks that its terminal work still carries the expected root and exec
                    // id and clears that work's token root, throwing if either changed.
                    ScanState prepared =
                        ListModule.Fold<SilsProductionRetirement, ScanState>(
                            ProductionRetirementApplier.Instance,
                            control.KernelState,
                            plan.retirementList);

                    SilsControlState current = control;

                    // Step three: evaluate control on a copy of the current control state whose
                    // kernel is the prepared one; every other field is kept. The planned starts
                    // are passed in and no work is suppressed.
                    SilsControlCommit candidate =
                        SilsLifecycleControl.evaluateObservedWithLatchResumes(
                            monitor,
                            program,
                            runId,
                            new SilsControlState(
                                prepared,
                                current.CallReceipts,
                                current.PreviousRawFlags,
                                current.StartTimes,
                                current.OutputValues,
                                current.WriterMap,
                                current.LifecycleState,
                                current.LifecycleEventList,
                                current.LifecycleReceiptList),
                            inputs(),
                            devices,
                            commands,
                            plan.requestedStartSet,
                            SetModule.Empty<string>(),
                            latchResumes,
                            gate,
                            terminalCause);

                    // Guard keys: every (work id, exec id) pair owning work in the observed
                    // production state, taken from the map keys.
                    FSharpSet<Tuple<string, int>> owners =
                        new FSharpSet<Tuple<string, int>>(
                            SeqModule.Map<Tuple<Tuple<string, int>, int>, Tuple<string, int>>(
                                ProductionCountKeySelector.Instance,
                                MapModule.ToSeq<Tuple<string, int>, int>(observation.state.workExecOwners)));

                    // Plus one (work id, exec id) pair per work in the candidate kernel, using
                    // each work's current exec id.
                    FSharpSet<Tuple<string, int>> executions =
                        new FSharpSet<Tuple<string, int>>(
                            SeqModule.Map<Tuple<string, WorkRuntimeState>, Tuple<string, int>>(
                                WorkIdCountPairer.Instance,
                                MapModule.ToSeq<string, WorkRuntimeState>(
                                    candidate.ControlState.KernelState.works)));

                    // The union means each pair is guarded once even when it is both an owner and
                    // a current execution.
                    FSharpSet<Tuple<string, int>> keys = owners + executions;

                    // A key's guard is true when every call plan whose caller is that work has, in
                    // the candidate's lifecycle entries, an entry for that call and exec id that
                    // succeeded, is not reset and has its acknowledgement confirmed. A work with
                    // no call plans gets true. The candidate must carry a lifecycle state, as
                    // .Value is read on it.
                    FSharpMap<Tuple<string, int>, bool> guards =
                        MapModule.OfList<Tuple<string, int>, bool>(
                            ListModule.Map<Tuple<string, int>, Tuple<Tuple<string, int>, bool>>(
                                new CallGuardPairer(this, candidate),
                                SetModule.ToList<Tuple<string, int>>(keys)));

                    // Step four: commit with both the kernel before this scan and the candidate
                    // kernel, so the policy can compare them, and with the guards, observation and
                    // plan from the steps above.
                    SilsProductionCommit committed =
                        SilsProduction.commit(
                            policy,
                            scan,
                            control.KernelState,
                            candidate.ControlState.KernelState,
                            guards,
                            observation,
                            plan);

                    // The committed production state is stored before events are journaled, so it
                    // is the seed for the next scan's observe call even if a journal append
                    // throws.
                    productionState = FSharpOption<SilsProductionState>.Some(committed.productionState);

                    // Each production event is journaled at the current scan with offset 0, in the
                    // order the commit lists them.
                    foreach (SilsProductionEvent productionEvent in committed.productionEvents)
                    {
                        append(
                            productionEvent.kind,
                            productionEvent.bindingId,
                            productionEvent.detail,
                            0L);
                    }

                    SilsControlState evaluated = candidate.ControlState;

                    // The returned state is the candidate's, except that the kernel is the
                    // committed one, so changes the production commit makes to works reach the
                    // next scan.
                    SilsControlState nextState =
                        new SilsControlState(
                            committed.scanKernel,
                            evaluated.CallReceipts,
                            evaluated.PreviousRawFlags,
                            evaluated.StartTimes,
                            evaluated.OutputValues,
                            evaluated.WriterMap,
                            evaluated.LifecycleState,
                            evaluated.LifecycleEventList,
                            evaluated.LifecycleReceiptList);

                    ScanSnapshot scanSnapshot = candidate.SnapshotData;

                    // The snapshot is the candidate's, except the fifth field: it is rebuilt as
                    // each work's tokenRootIdValue from the committed kernel, so it shows roots
                    // after retirement and commit, not the candidate's. The candidate's fault
                    // message passes through unchanged.
                    return new SilsControlCommit(
                        nextState,
                        new ScanSnapshot(
                            scanSnapshot.scanNumber,
                            scanSnapshot.durationMs,
                            scanSnapshot.phaseMap,
                            scanSnapshot.outputFlags,
                            MapModule.Map<string, WorkRuntimeState, int>(
                                WorkRootIdSelector.Instance,
                                committed.scanKernel.works),
                            scanSnapshot.elapsedByPhase,
                            scanSnapshot.execIdMap,
                            scanSnapshot.completedWorkSet,
                            scanSnapshot.tokenFieldMap,
                            scanSnapshot.qCommittedMap,
                            scanSnapshot.pulseExpiredMap,
                            scanSnapshot.tailActiveMap,
                            scanSnapshot.exitTotal,
                            scanSnapshot.mergedRootMap,
                            scanSnapshot.firedEdgeSet,
                            scanSnapshot.partTraceData),
                        candidate.FaultMessage);
                }

                // Assembly path, reached only when no production policy is set; it follows the
                // same four steps with assembly types and also passes the IR and plant programs.
                if (assembly is not null)
                {
                    SilsAssemblyPolicy policy = assembly.Value;

                    SilsAssemblyObservation observation =
                        SilsAssemblyProduction.observe(
                            policy,
                            program.Ir,
                            program.Plants,
                            scan,
                            previousDevices,
                            devices,
                            assemblyProductionState.Value);

                    // The plan gives retirements, requested starts, works whose marriage is
                    // suppressed and the state after preparation.
                    SilsAssemblyB0Plan plan =
                        SilsAssemblyProduction.prepare(
                            policy,
                            program.Ir,
                            program.Plants,
                            scan,
                            control.KernelState,
                            gate,
                            observation.CurrentState);

                    // Same fold as the production path: ordered retirements, each checked against
                    // the terminal work's current root and exec id, throwing on a mismatch.
                    ScanState prepared =
                        ListModule.Fold<SilsAssemblyRetirement, ScanState>(
                            AssemblyRetirementApplier.Instance,
                            control.KernelState,
                            plan.retirements);

                    SilsControlState current = control;

                    // Unlike the production path, the plan's suppressed marriage work ids are
                    // passed, so the evaluator is told which works not to marry this scan.
                    SilsControlCommit candidate =
                        SilsLifecycleControl.evaluateObservedWithLatchResumes(
                            monitor,
                            program,
                            runId,
                            new SilsControlState(
                                prepared,
                                current.CallReceipts,
                                current.PreviousRawFlags,
                                current.StartTimes,
                                current.OutputValues,
                                current.WriterMap,
                                current.LifecycleState,
                                current.LifecycleEventList,
                                current.LifecycleReceiptList),
                            inputs(),
                            devices,
                            commands,
                            plan.requestedStarts,
                            plan.suppressedMarriageWorkIds,
                            latchResumes,
                            gate,
                            terminalCause);

                    // Owner keys come from the plan's state after preparation, not from the
                    // observation as on the production path.
                    FSharpSet<Tuple<string, int>> owners =
                        new FSharpSet<Tuple<string, int>>(
                            SeqModule.Map<Tuple<Tuple<string, int>, int>, Tuple<string, int>>(
                                AssemblyCountKeySelector.Instance,
                                MapModule.ToSeq<Tuple<string, int>, int>(
                                    plan.stateAfterPrepare.workExecOwners)));

                    FSharpSet<Tuple<string, int>> executions =
                        new FSharpSet<Tuple<string, int>>(
                            SeqModule.Map<Tuple<string, WorkRuntimeState>, Tuple<string, int>>(
                                WorkIdCountTupler.Instance,
                                MapModule.ToSeq<string, WorkRuntimeState>(
                                    candidate.ControlState.KernelState.works)));

                    FSharpSet<Tuple<string, int>> keys = owners + executions;

                    // The candidate's lifecycle entries are read once and shared by the guards and
                    // the call id grouping; the candidate must carry a lifecycle state.
                    FSharpMap<string, SilsCallLifecycle.Entry> entries =
                        candidate.ControlState.LifecycleState.Value.entries;

                    // Same guard rule as the production path, but matched against the entry map
                    // taken above rather than read from the candidate each time.
                    FSharpMap<Tuple<string, int>, bool> guards =
                        MapModule.OfList<Tuple<string, int>, bool>(
                            ListModule.Map<Tuple<string, int>, Tuple<Tuple<string, int>, bool>>(
                                new CallGuardWithEntriesPairer(this, entries),
                                SetModule.ToList<Tuple<string, int>>(keys)));

                    // Groups lifecycle entries by (caller work id, caller exec id) and lists each
                    // group's call exec ids without repeats in sorted order. Example: entries c3,
                    // c1, c3 for ("W", 2) give ("W", 2) → [c1, c3]. Keys with no entries are
                    // absent from this map.
                    FSharpMap<Tuple<string, int>, FSharpList<string>> callIds =
                        MapModule.OfList<Tuple<string, int>, FSharpList<string>>(
                            ListModule.Map<
                                Tuple<Tuple<string, int>, FSharpList<SilsCallLifecycle.Entry>>,
                                Tuple<Tuple<string, int>, FSharpList<string>>
                            >(
                                GroupSortedIdsBuilder.Instance,
                                ListModule.GroupBy<SilsCallLifecycle.Entry, Tuple<string, int>>(
                                    EntryKeySelector.Instance,
                                    ListModule.Map<Tuple<string, SilsCallLifecycle.Entry>, SilsCallLifecycle.Entry>(
                                        EntryValueSelector.Instance,
                                        MapModule.ToList<string, SilsCallLifecycle.Entry>(entries)))));

                    // Commits with the kernel before and after evaluation, the guards and the call
                    // id groups.
                    SilsAssemblyCommit committed =
                        SilsAssemblyProduction.commit(
                            policy,
                            program.Ir,
                            program.Plants,
                            scan,
                            control.KernelState,
                            candidate.ControlState.KernelState,
                            guards,
                            callIds,
                            observation,
                            plan);

                    // Stored before events are journaled, as on the production path.
                    assemblyProductionState = FSharpOption<SilsAssemblyState>.Some(committed.StateValue);

                    foreach (SilsAssemblyEvent assemblyEvent in committed.EventList)
                    {
                        append(
                            assemblyEvent.kind,
                            assemblyEvent.subjectId,
                            assemblyEvent.detail,
                            0L);
                    }

                    SilsControlState evaluated = candidate.ControlState;

                    // As on the production path: the candidate's state with the committed kernel.
                    SilsControlState nextState =
                        new SilsControlState(
                            committed.KernelState,
                            evaluated.CallReceipts,
                            evaluated.PreviousRawFlags,
                            evaluated.StartTimes,
                            evaluated.OutputValues,
                            evaluated.WriterMap,
                            evaluated.LifecycleState,
                            evaluated.LifecycleEventList,
                            evaluated.LifecycleReceiptList);

                    ScanSnapshot scanSnapshot = candidate.SnapshotData;

                    // The fifth snapshot field again comes from the committed kernel's token root
                    // ids.
                    return new SilsControlCommit(
                        nextState,
                        new ScanSnapshot(
                            scanSnapshot.scanNumber,
                            scanSnapshot.durationMs,
                            scanSnapshot.phaseMap,
                            scanSnapshot.outputFlags,
                            MapModule.Map<string, WorkRuntimeState, int>(
                                AssemblyRootIdSelector.Instance,
                                committed.KernelState.works),
                            scanSnapshot.elapsedByPhase,
                            scanSnapshot.execIdMap,
                            scanSnapshot.completedWorkSet,
                            scanSnapshot.tokenFieldMap,
                            scanSnapshot.qCommittedMap,
                            scanSnapshot.pulseExpiredMap,
                            scanSnapshot.tailActiveMap,
                            scanSnapshot.exitTotal,
                            scanSnapshot.mergedRootMap,
                            scanSnapshot.firedEdgeSet,
                            scanSnapshot.partTraceData),
                        candidate.FaultMessage);
                }

                // No policy: the lifecycle evaluator runs on the unchanged control state with
                // empty start and suppression sets, so no starts are requested from outside.
                if (program.CallLifecycle is not null)
                {
                    return SilsLifecycleControl.evaluateObservedWithLatchResumes(
                        monitor,
                        program,
                        runId,
                        control,
                        inputs(),
                        devices,
                        commands,
                        SetModule.Empty<string>(),
                        SetModule.Empty<string>(),
                        latchResumes,
                        gate,
                        terminalCause);
                }

                // Plain control sees only the input image, latch resumes and gate; commands,
                // devices and terminalCause are not passed.
                return SilsControl.evaluateObservedWithLatchResumes(
                    monitor,
                    program,
                    runId,
                    control,
                    inputs(),
                    latchResumes,
                    gate);
            }
        }

        [Serializable]
        internal sealed partial class PlantMachineFactory : FSharpFunc<PlantProgram, Tuple<string, PlantIrRuntime.PlantMachine>>
        {
            /// <summary>
            /// Builds the (instance id, plant machine) pair for a plant program, creating the plant
            /// machine with the owning Machine's run id.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Machine @this;

            public override Tuple<string, PlantIrRuntime.PlantMachine> Invoke(
                PlantProgram p)
            {
                string instanceId = p.InstanceId;
                string runId = @this.runId;

                return new Tuple<string, PlantIrRuntime.PlantMachine>(
                    instanceId,
                    new PlantIrRuntime.PlantMachine(p, runId));
            }
        }

        /// <summary>
        /// Reads each plant machine's current snapshot; the two-argument form lets MapModule pass
        /// the instance id, which is ignored.
        /// </summary>
        [Serializable]
        internal sealed class PlantStateReader : OptimizedClosures.FSharpFunc<string, PlantIrRuntime.PlantMachine, PlantSnapshot>
        {
            [DebuggerNonUserCode]
            internal PlantStateReader()
            {
            }

            public override PlantSnapshot Invoke(
                string instanceId,
                PlantIrRuntime.PlantMachine p)
            {
                return p.ReadState();
            }

            internal static readonly PlantStateReader Instance = new PlantStateReader();
        }

        /// <summary>
        /// Pairs each sensor sequence's instance id with false, the key and value shape held in
        /// sequenceProgress.
        /// </summary>
        [Serializable]
        internal sealed class SensorSequenceKeyer : FSharpFunc<SilsSensorSequence, Tuple<string, bool>>
        {
            [DebuggerNonUserCode]
            internal SensorSequenceKeyer()
            {
            }

            public override Tuple<string, bool> Invoke(
                SilsSensorSequence p)
            {
                return new Tuple<string, bool>(
                    p.InstanceId,
                    false);
            }

            internal static readonly SensorSequenceKeyer Instance = new SensorSequenceKeyer();
        }

        /// <summary>
        /// Keeps PLC directives with a scan strictly greater than the observer's last scan. A
        /// directive from the observer's last scan itself is excluded, so it is not seen twice.
        /// </summary>
        [Serializable]
        internal sealed class NewerThanObserverPredicate : FSharpFunc<PlcStepDirective, bool>
        {
            public PlcInstructionObserver observer;

            [DebuggerNonUserCode]
            internal NewerThanObserverPredicate(
                PlcInstructionObserver observer)
            {
                this.observer = observer;
            }

            public override bool Invoke(PlcStepDirective d)
            {
                return d.scanValue > observer.lastScan;
            }
        }

        /// <summary>
        /// Drops the key from a (key, receipt) pair so only the receipts remain.
        /// </summary>
        [Serializable]
        internal sealed class ReceiptItemSelector : FSharpFunc<Tuple<string, SilsCallLifecycle.CommandReceipt>, SilsCallLifecycle.CommandReceipt>
        {
            [DebuggerNonUserCode]
            internal ReceiptItemSelector()
            {
            }

            public override SilsCallLifecycle.CommandReceipt Invoke(
                Tuple<string, SilsCallLifecycle.CommandReceipt> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly ReceiptItemSelector Instance = new ReceiptItemSelector();
        }

        /// <summary>
        /// Used with Choose: yields the work id when the work's token root equals the binding's
        /// root id and skips the work otherwise.
        /// </summary>
        [Serializable]
        internal sealed class RootWorkMatcher : FSharpFunc<Tuple<string, WorkRuntimeState>, FSharpOption<string>>
        {
            public SilsProductBinding binding;

            [DebuggerNonUserCode]
            internal RootWorkMatcher(
                SilsProductBinding binding)
            {
                this.binding = binding;
            }

            public override FSharpOption<string> Invoke(
                Tuple<string, WorkRuntimeState> tupledArg)
            {
                string workId = tupledArg.Item1;
                WorkRuntimeState work = tupledArg.Item2;

                if (work.tokenRootIdValue == binding.RootId)
                {
                    return FSharpOption<string>.Some(workId);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds one product observation from a saved frame rather than from live fields, except
        /// for the confirmation map, which is read from the machine at call time.
        /// </summary>
        [Serializable]
        internal sealed class ProductObservationBuilder : FSharpFunc<SilsProductBinding, SilsProductObservation>
        {
            public Machine machine;
            public SilsFrame frame;

            [DebuggerNonUserCode]
            internal ProductObservationBuilder(Machine machine, SilsFrame frame)
            {
                this.machine = machine;
                this.frame = frame;
            }

            /// <summary>
            /// Every lookup here must succeed: the binding's device must exist in the frame with
            /// features, its product must exist, and its terminal work must be in the kernel; a
            /// missing key throws from the map indexer.
            /// </summary>
            public override SilsProductObservation Invoke(SilsProductBinding b)
            {
                PlantProductState product =
                    frame.frameDevices[b.InstanceId]
                        .Features.Value
                        .Products[b.PhysicalProductId];

                WorkRuntimeState terminal = frame.frameControl.KernelState.works[b.TerminalWorkId];

                SilsProductBinding binding = b;

                // All works in the frame whose token root is this binding's root, in work id
                // order; empty when no work carries it.
                FSharpList<string> rootWorks =
                    ListModule.Choose<Tuple<string, WorkRuntimeState>, string>(
                        new RootWorkMatcher(b),
                        MapModule.ToList<string, WorkRuntimeState>(
                            frame.frameControl.KernelState.works));

                FSharpOption<string> conveyorId = product.ConveyorId;
                double position = product.Position;
                double velocity = product.Velocity;
                // A product with no conveyor counts as off the conveyor, whatever its position or
                // velocity.
                bool offConveyor = product.ConveyorId is null;

                // The terminal is finished for this product only when it is in Finish, has run at
                // least once (exec id above 0) and still carries this binding's root; a Finish
                // left by another root does not count.
                bool terminalFinished =
                    terminal.phaseValue.Equals(Phase.Finish)
                        && terminal.execIdValue > 0
                        && terminal.tokenRootIdValue == b.RootId;

                bool confirmed = machine.confirmedProducts.ContainsKey(b.Id);
                int terminalExecId = terminal.execIdValue;

                // The confirmation pair is (scan, exec id); the scan and exec id are given only
                // when the binding is confirmed, otherwise both are None. Example:
                // confirmedProducts holding b.Id → (12, 3) gives confirmedScan 12 and
                // confirmedExecId 3.
                FSharpOption<Tuple<long, int>> confirmation =
                    MapModule.TryFind<string, Tuple<long, int>>(
                        b.Id,
                        machine.confirmedProducts);

                FSharpOption<long> confirmedScan =
                    confirmation is not null
                        ? FSharpOption<long>.Some(confirmation.Value.Item1)
                        : null;

                confirmation = MapModule.TryFind<string, Tuple<long, int>>(
                        b.Id,
                        machine.confirmedProducts);

                FSharpOption<int> confirmedExecId =
                    confirmation is not null
                        ? FSharpOption<int>.Some(confirmation.Value.Item2)
                        : null;

                return new SilsProductObservation(
                    binding,
                    rootWorks,
                    conveyorId,
                    position,
                    velocity,
                    offConveyor,
                    terminalFinished,
                    confirmed,
                    terminalExecId,
                    confirmedScan,
                    confirmedExecId);
            }
        }

        /// <summary>
        /// Selects journal events with a sequence number strictly above afterSequence. Numbers
        /// start at 1, so 0 selects all events, and 5 selects the sixth onward.
        /// </summary>
        [Serializable]
        internal sealed class AfterSequencePredicate : FSharpFunc<SilsJournalEvent, bool>
        {
            public long afterSequence;

            [DebuggerNonUserCode]
            internal AfterSequencePredicate(long afterSequence)
            {
                this.afterSequence = afterSequence;
            }

            public override bool Invoke(SilsJournalEvent e)
            {
                return e.SequenceNumber > afterSequence;
            }
        }

        /// <summary>
        /// Function object that forwards one int to the inner formatter; CurriedIntFormatter
        /// returns it after applying the first argument.
        /// </summary>
        [Serializable]
        internal sealed class BoundIntFormatter : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> innerFunc;

            [DebuggerNonUserCode]
            internal BoundIntFormatter(FSharpFunc<int, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(int value)
            {
                return innerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the outer function to the first int and wraps the resulting one-argument
        /// function, so a two-int formatter can be applied one argument at a time.
        /// </summary>
        [Serializable]
        internal sealed class CurriedIntFormatter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> outerFunc;

            [DebuggerNonUserCode]
            internal CurriedIntFormatter(FSharpFunc<int, FSharpFunc<int, string>> outerFunc)
            {
                this.outerFunc = outerFunc;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                FSharpFunc<int, string> innerFunc = outerFunc.Invoke(value);
                return new BoundIntFormatter(innerFunc);
            }
        }

        /// <summary>
        /// True for a disturbance entry whose target id is not a plant instance of this machine;
        /// the disturbance map itself is ignored.
        /// </summary>
        [Serializable]
        internal sealed class UnknownPlantPredicate : OptimizedClosures.FSharpFunc<string, FSharpMap<string, FSharpList<PlantDisturbance>>, bool>
        {
            public Machine machine;

            [DebuggerNonUserCode]
            internal UnknownPlantPredicate(Machine machine)
            {
                this.machine = machine;
            }

            public override bool Invoke(
                string id,
                FSharpMap<string, FSharpList<PlantDisturbance>> plantDisturbances)
            {
                return !machine.plants.ContainsKey(id);
            }
        }

        /// <summary>
        /// Pairs a port's channel with the control output value on that channel. The channel must
        /// be in control.OutputValues, or the map lookup throws.
        /// </summary>
        [Serializable]
        internal sealed class PortChannelValuePairer : FSharpFunc<PlantPort, Tuple<string, PlantValue>>
        {
            public Machine machine;

            [DebuggerNonUserCode]
            internal PortChannelValuePairer(Machine machine)
            {
                this.machine = machine;
            }

            public override Tuple<string, PlantValue> Invoke(
                PlantPort port)
            {
                return new Tuple<string, PlantValue>(
                    port.Channel,
                    machine.control.OutputValues[port.Channel]);
            }
        }

        /// <summary>
        /// True for ports whose direction is ActuatorInput, the ports control writes to.
        /// </summary>
        [Serializable]
        internal sealed class ActuatorInputPredicate : FSharpFunc<PlantPort, bool>
        {
            [DebuggerNonUserCode]
            internal ActuatorInputPredicate()
            {
            }

            public override bool Invoke(PlantPort port)
            {
                return port.Direction.Equals(
                    PlantPortDirection.ActuatorInput);
            }

            internal static readonly ActuatorInputPredicate Instance = new ActuatorInputPredicate();
        }

        /// <summary>
        /// Steps one plant by a scan: it builds the plant's output image from control's current
        /// outputs, picks the plant's disturbances, and returns the instance id with the snapshot
        /// from the plant machine's Step.
        /// </summary>
        [Serializable]
        internal sealed class PlantStepper : FSharpFunc<PlantProgram, Tuple<string, PlantSnapshot>>
        {
            public Machine machine;

            public FSharpMap<
                string,
                FSharpMap<string, FSharpList<PlantDisturbance>>
            > disturbances;

            [DebuggerNonUserCode]
            internal PlantStepper(
                Machine machine,
                FSharpMap<
                    string,
                    FSharpMap<string, FSharpList<PlantDisturbance>>
                > disturbances)
            {
                this.machine = machine;
                this.disturbances = disturbances;
            }

            public override Tuple<string, PlantSnapshot> Invoke(
                PlantProgram p)
            {
                // Only actuator-input ports are sent, each with the control output on its channel;
                // the image holds one entry per channel, the last port winning if two share a
                // channel.
                FSharpMap<string, PlantValue> outputs =
                    MapModule.OfList<string, PlantValue>(
                        ListModule.Map<PlantPort, Tuple<string, PlantValue>>(
                            new PortChannelValuePairer(machine),
                            ListModule.Filter<PlantPort>(
                                ActuatorInputPredicate.Instance,
                                p.Ports)));

                // The image carries the run id, the plant's IR hash and the current scan, tying
                // the outputs to this run and plant definition.
                PlantOutputImage outputImage =
                    new PlantOutputImage(
                        machine.runId,
                        p.IrSha256,
                        machine.scan,
                        outputs);

                FSharpMap<
                    string,
                    FSharpList<PlantDisturbance>
                > plantDisturbances;

                // A plant with no entry in the disturbance map is stepped with an empty map rather
                // than skipped.
                FSharpOption<
                    FSharpMap<
                        string,
                        FSharpList<PlantDisturbance>
                    >
                > found = MapModule.TryFind<
                        string,
                        FSharpMap<
                            string,
                            FSharpList<PlantDisturbance>
                        >
                    >(p.InstanceId, disturbances);

                FSharpMap<
                    string,
                    FSharpList<PlantDisturbance>
                > none = MapModule.Empty<
                        string,
                        FSharpList<PlantDisturbance>
                    >();

                FSharpMap<
                    string,
                    FSharpList<PlantDisturbance>
                > selected =
                    found is null ? none : found.Value;

                plantDisturbances = selected;

                // The plant machine must exist for the program's instance id, or the lookup
                // throws.
                return new Tuple<string, PlantSnapshot>(
                    p.InstanceId,
                    machine.plants[p.InstanceId]
                        .Step(outputImage, plantDisturbances));
            }
        }

        /// <summary>
        /// Flattens a tagged plant event to (offset ns, plant id, kind, subject). With the offset
        /// first, structural comparison of these tuples orders by time, then plant id, kind and
        /// subject.
        /// </summary>
        [Serializable]
        internal sealed class FlatEventProjector : FSharpFunc<Tuple<string, PlantEvent>, Tuple<long, string, string, string>>
        {
            [DebuggerNonUserCode]
            internal FlatEventProjector()
            {
            }

            public override Tuple<long, string, string, string> Invoke(
                Tuple<string, PlantEvent> tupledArg)
            {
                string plantId = tupledArg.Item1;
                PlantEvent plantEvent = tupledArg.Item2;

                return new Tuple<long, string, string, string>(
                    plantEvent.OffsetNs,
                    plantId,
                    plantEvent.Kind,
                    plantEvent.SubjectId);
            }

            internal static readonly FlatEventProjector Instance = new FlatEventProjector();
        }

        /// <summary>
        /// Tags each event with the plant id captured at construction.
        /// </summary>
        [Serializable]
        internal sealed class EventPlantTagger : FSharpFunc<PlantEvent, Tuple<string, PlantEvent>>
        {
            public string id;

            [DebuggerNonUserCode]
            internal EventPlantTagger(string id)
            {
                this.id = id;
            }

            public override Tuple<string, PlantEvent> Invoke(
                PlantEvent e)
            {
                return new Tuple<string, PlantEvent>(
                    id,
                    e);
            }
        }

        /// <summary>
        /// Turns one (plant id, snapshot) pair into that snapshot's events, each tagged with the
        /// plant id, keeping the snapshot's event order.
        /// </summary>
        [Serializable]
        internal sealed class SnapshotEventTagger : FSharpFunc<Tuple<string, PlantSnapshot>, FSharpList<Tuple<string, PlantEvent>>>
        {
            [DebuggerNonUserCode]
            internal SnapshotEventTagger()
            {
            }

            public override FSharpList<Tuple<string, PlantEvent>> Invoke(
                Tuple<string, PlantSnapshot> tupledArg)
            {
                string plantId = tupledArg.Item1;
                PlantSnapshot plantSnapshot = tupledArg.Item2;

                return ListModule.Map<
                    PlantEvent,
                    Tuple<string, PlantEvent>
                >(
                    new EventPlantTagger(plantId),
                    plantSnapshot.Events);
            }

            internal static readonly SnapshotEventTagger Instance = new SnapshotEventTagger();
        }

        /// <summary>
        /// Yields "plant/axis:fault" for an axis with a fault and nothing for one without. Example:
        /// plant "P1", axis "X" and fault text "overrun" give "P1/X:overrun".
        /// </summary>
        [Serializable]
        internal sealed class AxisFaultDescriber : FSharpFunc<Tuple<string, PlantAxisState>, FSharpOption<string>>
        {
            public string id;

            [DebuggerNonUserCode]
            internal AxisFaultDescriber(string id)
            {
                this.id = id;
            }

            public override FSharpOption<string> Invoke(
                Tuple<string, PlantAxisState> tupledArg)
            {
                string axisId = tupledArg.Item1;
                PlantAxisState axis = tupledArg.Item2;

                string fault = axis.Fault;

                if (fault is null)
                {
                    return null;
                }
                else
                {
                    string message = fault;

                    return FSharpOption<string>.Some(
                        string.Concat(
                            id,
                            "/",
                            axisId,
                            ":",
                            message));
                }
            }
        }

        /// <summary>
        /// Picks each work's resolved watchdog time in milliseconds.
        /// </summary>
        [Serializable]
        internal sealed class WatchdogMsSelector : FSharpFunc<IrWork, int>
        {
            [DebuggerNonUserCode]
            internal WatchdogMsSelector()
            {
            }

            public override int Invoke(IrWork w)
            {
                return w.ResolvedWatchdogMs;
            }

            internal static readonly WatchdogMsSelector Instance = new WatchdogMsSelector();
        }

        /// <summary>
        /// Builds a cancel command for a live call entry. Entries already in a terminal phase, or
        /// already asked to cancel, give None, so a call never gets a second cancel here.
        /// </summary>
        [Serializable]
        internal sealed class CancelCommandBuilder : FSharpFunc<Tuple<string, SilsCallLifecycle.Entry>, FSharpOption<SilsCallLifecycle.Command>>
        {
            public Machine machine;

            [DebuggerNonUserCode]
            internal CancelCommandBuilder(Machine machine)
            {
                this.machine = machine;
            }

            public override FSharpOption<SilsCallLifecycle.Command> Invoke(
                Tuple<string, SilsCallLifecycle.Entry> tupledArg)
            {
                SilsCallLifecycle.Entry entry = tupledArg.Item2;

                if (SilsCallLifecycle.isTerminal(entry.phase)
                    || entry.cancelRequested)
                {
                    return null;
                }
                else
                {
                    // The command id is "stop/" followed by the call exec id, e.g. "stop/c7", so
                    // repeat builds for the same entry give the same id. The target exec id is
                    // given only when the entry has a binding; the device epoch and reset point
                    // come from the entry.
                    SilsCallLifecycle.Command command =
                        new SilsCallLifecycle.Command(
                            string.Concat(
                                "stop/",
                                entry.callExecId4),
                            machine.runId,
                            entry.callExecId4,
                            entry.request2.deviceEpoch,
                            entry.binding3 is null
                                ? null
                                : FSharpOption<int>.Some(
                                    entry.binding3.Value.targetExecId),
                            entry.resetAt,
                            SilsCallLifecycle.CommandKind.CancelCall);

                    return FSharpOption<SilsCallLifecycle.Command>.Some(
                        command);
                }
            }
        }

        /// <summary>
        /// Converts a dictionary entry to a (string, int) tuple, the entry type of
        /// pendingLatchResumes, so it can be fed to F# list and map functions.
        /// </summary>
        [Serializable]
        internal sealed class KeyValueToTupleConverter : FSharpFunc<KeyValuePair<string, int>, Tuple<string, int>>
        {
            [DebuggerNonUserCode]
            internal KeyValueToTupleConverter()
            {
            }

            public override Tuple<string, int> Invoke(
                KeyValuePair<string, int> kv)
            {
                return new Tuple<string, int>(
                    kv.Key,
                    kv.Value);
            }

            internal static readonly KeyValueToTupleConverter Instance = new KeyValueToTupleConverter();
        }

        /// <summary>
        /// True for every entry except one that both has a cancel requested and is reset.
        /// </summary>
        [Serializable]
        internal sealed class ActiveEntryPredicate : OptimizedClosures.FSharpFunc<string, SilsCallLifecycle.Entry, bool>
        {
            [DebuggerNonUserCode]
            internal ActiveEntryPredicate()
            {
            }

            public override bool Invoke(
                string entryId,
                SilsCallLifecycle.Entry entry)
            {
                if (entry.cancelRequested)
                {
                    return !entry.isReset;
                }
                else
                {
                    return true;
                }
            }

            internal static readonly ActiveEntryPredicate Instance = new ActiveEntryPredicate();
        }

        /// <summary>
        /// Matches a work by exact, case-sensitive comparison in three forms, tried in order: its
        /// QualifiedId, "System.Flow.Source", or "Flow.Source". Example: system S, flow F and
        /// source N match "S.F.N" or "F.N", but not "N" alone.
        /// </summary>
        [Serializable]
        internal sealed class QualifiedIdMatcher : FSharpFunc<IrWork, bool>
        {
            public string target;

            [DebuggerNonUserCode]
            internal QualifiedIdMatcher(string target)
            {
                this.target = target;
            }

            public override bool Invoke(IrWork w)
            {
                if (string.Equals(w.QualifiedId, target))
                {
                    return true;
                }
                else if (string.Equals(
                    string.Concat(
                        w.SystemName,
                        ".",
                        w.FlowName,
                        ".",
                        w.SourceName),
                    target))
                {
                    return true;
                }
                else
                {
                    string flowQualified =
                        w.FlowName + "." + w.SourceName;

                    return string.Equals(
                        flowQualified,
                        target);
                }
            }
        }

        /// <summary>
        /// Matches a work whose source name equals the text exactly and case-sensitively.
        /// </summary>
        [Serializable]
        internal sealed class SourceNameMatcher : FSharpFunc<IrWork, bool>
        {
            public string sourceName;

            [DebuggerNonUserCode]
            internal SourceNameMatcher(string sourceName)
            {
                this.sourceName = sourceName;
            }

            public override bool Invoke(IrWork w)
            {
                return string.Equals(
                    w.SourceName,
                    sourceName);
            }
        }

        /// <summary>
        /// Lists one device's sensor outputs as (channel, value) pairs; the device id is dropped.
        /// </summary>
        [Serializable]
        internal sealed class SensorOutputLister : FSharpFunc<Tuple<string, PlantSnapshot>, FSharpList<Tuple<string, PlantValue>>>
        {
            [DebuggerNonUserCode]
            internal SensorOutputLister()
            {
            }

            public override FSharpList<Tuple<string, PlantValue>> Invoke(
                Tuple<string, PlantSnapshot> tupledArg)
            {
                PlantSnapshot plantSnapshot = tupledArg.Item2;

                return MapModule.ToList<string, PlantValue>(plantSnapshot.SensorOutputs);
            }

            internal static readonly SensorOutputLister Instance = new SensorOutputLister();
        }

        /// <summary>
        /// Picks a port's safe value; the port must have one, as .Value on None throws.
        /// </summary>
        [Serializable]
        internal sealed class SafePortValueSelector : OptimizedClosures.FSharpFunc<string, PlantPort, PlantValue>
        {
            [DebuggerNonUserCode]
            internal SafePortValueSelector()
            {
            }

            public override PlantValue Invoke(
                string channel,
                PlantPort p)
            {
                return p.SafeValue.Value;
            }

            internal static readonly SafePortValueSelector Instance = new SafePortValueSelector();
        }

        /// <summary>
        /// An axis counts as stopped when its speed is at most 1e-9, so tiny leftover values pass.
        /// A NaN velocity fails the comparison and counts as moving.
        /// </summary>
        [Serializable]
        internal sealed class AxisStoppedPredicate : OptimizedClosures.FSharpFunc<string, PlantAxisState, bool>
        {
            [DebuggerNonUserCode]
            internal AxisStoppedPredicate()
            {
            }

            public override bool Invoke(
                string axisId,
                PlantAxisState a)
            {
                double speed =
                    Math.Abs(a.Velocity);

                return speed <= 1e-9;
            }

            internal static readonly AxisStoppedPredicate Instance = new AxisStoppedPredicate();
        }

        /// <summary>
        /// Matches the plant program with the given instance id.
        /// </summary>
        [Serializable]
        internal sealed class PlantInstancePredicate : FSharpFunc<PlantProgram, bool>
        {
            public string id;

            [DebuggerNonUserCode]
            internal PlantInstancePredicate(string id)
            {
                this.id = id;
            }

            public override bool Invoke(PlantProgram model)
            {
                return string.Equals(model.InstanceId, id);
            }
        }

        /// <summary>
        /// True when the output a plant last applied on the port's channel equals the port's safe
        /// value, compared as options. A port with no safe value matches only when nothing is
        /// applied on its channel.
        /// </summary>
        [Serializable]
        internal sealed class AppliedOutputMatcher : FSharpFunc<PlantPort, bool>
        {
            public PlantSnapshot snapshot2;

            [DebuggerNonUserCode]
            internal AppliedOutputMatcher(PlantSnapshot snapshot2)
            {
                this.snapshot2 = snapshot2;
            }

            public override bool Invoke(PlantPort port)
            {
                return HashIdentity.Structural<FSharpOption<PlantValue>>().Equals(
                    MapModule.TryFind<string, PlantValue>(
                        port.Channel,
                        snapshot2.AppliedOutputs),
                    port.SafeValue);
            }
        }

        /// <summary>
        /// Same test as ActuatorInputPredicate, used by PlantReadyCheck.
        /// </summary>
        [Serializable]
        internal sealed class ActuatorPortPredicate : FSharpFunc<PlantPort, bool>
        {
            [DebuggerNonUserCode]
            internal ActuatorPortPredicate()
            {
            }

            public override bool Invoke(PlantPort port)
            {
                return port.Direction.Equals(
                    PlantPortDirection.ActuatorInput);
            }

            internal static readonly ActuatorPortPredicate Instance = new ActuatorPortPredicate();
        }

        /// <summary>
        /// Matches the port whose id is the one this pneumatic lists under "airSupply".
        /// </summary>
        [Serializable]
        internal sealed class AirSupplyPortMatcher : FSharpFunc<PlantPort, bool>
        {
            public PlantPneumatic definition;

            [DebuggerNonUserCode]
            internal AirSupplyPortMatcher(PlantPneumatic definition)
            {
                this.definition = definition;
            }

            public override bool Invoke(PlantPort port)
            {
                return string.Equals(
                    port.Id,
                    definition.Ports["airSupply"]);
            }
        }

        /// <summary>
        /// Tests whether one pneumatic is settled. It is settled at once when its air supply's safe
        /// value is false or it reports a fault; otherwise the valve must have no delay left and no
        /// pending direction change, and the position must match the direction.
        /// </summary>
        [Serializable]
        internal sealed class PneumaticSettledCheck : FSharpFunc<PlantPneumatic, bool>
        {
            public PlantFeatureState features;
            public PlantProgram model;

            [DebuggerNonUserCode]
            internal PneumaticSettledCheck(
                PlantFeatureState features,
                PlantProgram model)
            {
                this.features = features;
                this.model = model;
            }

            public override bool Invoke(PlantPneumatic definition)
            {
                // The pneumatic's state must be in the feature state, and the plant program must
                // have its air supply port, or the lookups throw.
                PlantPneumaticState state =
                    features.Pneumatics[definition.Id];

                PlantPort airSupply =
                    ListModule.Find<PlantPort>(
                        new AirSupplyPortMatcher(definition),
                        model.Ports);

                FSharpOption<PlantValue> safeValue = airSupply.SafeValue;

                PlantValue off =
                    PlantValue.NewPlantBool(false);

                // A supply whose safe value is off, or a faulted unit, is not expected to move
                // further, so it counts as settled whatever its position.
                if (
                    HashIdentity.Structural<FSharpOption<PlantValue>>().Equals(
                        safeValue,
                        FSharpOption<PlantValue>.Some(off))
                    || state.Fault is not null)
                {
                    return true;
                }
                else if (
                    state.DelayRemainingNs == 0L
                    && state.PendingDirection == state.ValveDirection)
                {
                    // Direction 0 (no drive) counts as settled at any position.
                    if (state.ValveDirection == 0)
                    {
                        return true;
                    }
                    else
                    {
                        // Extending is settled only at or past full stroke. Example: stroke 50 and
                        // position 50 is settled; 49.9 is not.
                        if (
                            state.ValveDirection > 0
                            && state.Position >= definition.Stroke)
                        {
                            return true;
                        }
                    }

                    // Retracting is settled only at or below position 0.
                    if (
                        state.ValveDirection < 0
                        && state.Position <= 0.0)
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// A product off a conveyor counts as stopped; one on a conveyor must have speed at most
        /// 1e-9.
        /// </summary>
        [Serializable]
        internal sealed class ProductStoppedPredicate : OptimizedClosures.FSharpFunc<string, PlantProductState, bool>
        {
            [DebuggerNonUserCode]
            internal ProductStoppedPredicate()
            {
            }

            public override bool Invoke(
                string productId,
                PlantProductState product)
            {
                if (product.ConveyorId is null)
                {
                    return true;
                }
                else
                {
                    double speed =
                        Math.Abs(
                            product.Velocity);

                    return speed <= 1e-9;
                }
            }

            internal static readonly ProductStoppedPredicate Instance = new ProductStoppedPredicate();
        }

        [Serializable]
        internal sealed partial class PlantReadyCheck : OptimizedClosures.FSharpFunc<string, PlantSnapshot, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Machine @this;

            /// <summary>
            /// Checks one device for stopped in stages, failing early: every axis stopped; then, if
            /// the device has features, actuator outputs at safe values and pneumatics settled;
            /// then every product stopped. A device without features passes on axes alone.
            /// </summary>
            public override bool Invoke(
                string id,
                PlantSnapshot p)
            {
                if (
                    MapModule.ForAll<
                        string,
                        PlantAxisState
                    >(
                        AxisStoppedPredicate.Instance,
                        p.Axes))
                {
                    FSharpOption<PlantFeatureState> featureOption =
                        p.Features;

                    if (featureOption is null)
                    {
                        return true;
                    }
                    else
                    {
                        PlantFeatureState featureState = featureOption.Value;

                        // The device's plant program must be in the program's plant list, and it
                        // must have features when the snapshot does, or Find or .Value throws.
                        PlantProgram model =
                            ListModule.Find<PlantProgram>(
                                new PlantInstancePredicate(id),
                                @this.program.Plants);

                        // Only actuator-input ports are checked; sensor ports have no applied
                        // output to compare.
                        bool outputsSafe =
                            ListModule.ForAll<
                                PlantPort
                            >(
                                new AppliedOutputMatcher(p),
                                ListModule.Filter<
                                    PlantPort
                                >(
                                    ActuatorPortPredicate.Instance,
                                    model.Ports));

                        bool pneumaticsSettled =
                            ListModule.ForAll<
                                PlantPneumatic
                            >(
                                new PneumaticSettledCheck(featureState, model),
                                model.Features.Value.Pneumatics);

                        // Products are only checked once outputs and pneumatics pass, since &&
                        // with early returns skips the rest.
                        if (outputsSafe && pneumaticsSettled)
                        {
                            return MapModule.ForAll<
                                string,
                                PlantProductState
                            >(
                                ProductStoppedPredicate.Instance,
                                featureState.Products);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Applies one production retirement to the kernel. The terminal work must still carry the
        /// retired root and exec id; otherwise the plan no longer matches the kernel and the scan
        /// throws rather than retire the wrong root.
        /// </summary>
        [Serializable]
        internal sealed class ProductionRetirementApplier : OptimizedClosures.FSharpFunc<ScanState, SilsProductionRetirement, ScanState>
        {
            [DebuggerNonUserCode]
            internal ProductionRetirementApplier()
            {
            }

            public override ScanState Invoke(
                ScanState kernel,
                SilsProductionRetirement intent)
            {
                WorkRuntimeState work =
                    kernel.works[intent.terminalWorkIdValue];

                if (
                    work.tokenRootIdValue != intent.retiredRootIdValue
                    || work.execIdValue != intent.terminalExecIdValue)
                {
                    throw new InvalidOperationException(
                        "SILS_EPRODUCTION: qualified root retirement changed");
                }
                else
                {
                    int scanIndex = kernel.scanIndex;
                    int eligClock = kernel.eligClock;
                    int timeMs = kernel.timeMs;
                    int exitCount = kernel.exitCount;
                    int nextTokenId = kernel.nextTokenId;

                    string workId = intent.terminalWorkIdValue;

                    // Copy of the work with one change: 0 goes where tokenRootIdValue would be
                    // copied, the only field not carried over, so the work keeps its phase and
                    // exec id but no longer owns the root.
                    WorkRuntimeState retired =
                        new WorkRuntimeState(
                            work.phaseValue,
                            work.initialFinishedFlag,
                            work.elapsedMsValue,
                            work.execIdValue,
                            work.prevExecIdValue,
                            work.prevPermitFlag,
                            0,
                            work.tokenSpecIdValue,
                            work.latchMemFlag,
                            work.everDrivenFlag,
                            work.prevLatchPermitFlag,
                            work.latchResumeRequiredFlag,
                            work.blockGenValue,
                            work.eligibleSinceScanValue,
                            work.outputIntentFlag,
                            work.qCommittedValue,
                            work.senseFlagsValue,
                            work.senseTonMsValue,
                            work.senseExecPrevValue,
                            work.callPhasesValues,
                            work.callTargetExecIdValues,
                            work.callCommandExecIdValues,
                            work.callSenseFlagValues,
                            work.callSenseTonMsValues,
                            work.callSenseExecPrevValues,
                            work.pulseEverOnFlag,
                            work.pulseElapsedMsValue,
                            work.pulseLockedOutFlag,
                            work.pulseExpiredFlag,
                            work.normalEverDrivenFlag,
                            work.tailActiveFlag,
                            work.tailElapsedMsValue);

                    // Scan counters and every other kernel field are kept; Map.Add replaces the
                    // existing entry for the work id.
                    return new ScanState(
                        scanIndex,
                        eligClock,
                        timeMs,
                        exitCount,
                        nextTokenId,
                        kernel.works.Add(workId, retired),
                        kernel.edgeConsumed,
                        kernel.mergedSubRoots,
                        kernel.batchSubRoots,
                        kernel.traceDroppedRoots,
                        kernel.traceExitedRoots,
                        kernel.traceScrappedRoots,
                        kernel.tokenFields,
                        kernel.workTokenFields,
                        kernel.workTokenOwned,
                        kernel.workWriteMask,
                        kernel.forkWrites,
                        kernel.heteroViolations,
                        kernel.originBootStage);
                }
            }

            internal static readonly ProductionRetirementApplier Instance = new ProductionRetirementApplier();
        }

        /// <summary>
        /// Takes the (work id, exec id) key from a ((work id, exec id), count) entry of
        /// workExecOwners; the count is dropped.
        /// </summary>
        [Serializable]
        internal sealed class ProductionCountKeySelector : FSharpFunc<Tuple<Tuple<string, int>, int>, Tuple<string, int>>
        {
            [DebuggerNonUserCode]
            internal ProductionCountKeySelector()
            {
            }

            public override Tuple<string, int> Invoke(
                Tuple<Tuple<string, int>, int> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly ProductionCountKeySelector Instance = new ProductionCountKeySelector();
        }

        /// <summary>
        /// Pairs a work id with its current exec id, giving the key form used by the guard maps.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdCountPairer : FSharpFunc<Tuple<string, WorkRuntimeState>, Tuple<string, int>>
        {
            [DebuggerNonUserCode]
            internal WorkIdCountPairer()
            {
            }

            public override Tuple<string, int> Invoke(
                Tuple<string, WorkRuntimeState> tupledArg)
            {
                string workId = tupledArg.Item1;
                WorkRuntimeState work = tupledArg.Item2;

                return new Tuple<string, int>(
                    workId,
                    work.execIdValue);
            }

            internal static readonly WorkIdCountPairer Instance = new WorkIdCountPairer();
        }

        /// <summary>
        /// Matches call plans whose caller is the given work id.
        /// </summary>
        [Serializable]
        internal sealed class CallerMatcher : FSharpFunc<SilsCallPlan, bool>
        {
            public string id;

            [DebuggerNonUserCode]
            internal CallerMatcher(string id)
            {
                this.id = id;
            }

            public override bool Invoke(SilsCallPlan c)
            {
                return string.Equals(c.Caller, id);
            }
        }

        /// <summary>
        /// True for an entry of the given call and caller exec id that has succeeded, is not reset
        /// and has its acknowledgement confirmed. Any other phase, or any other call or exec id,
        /// gives false.
        /// </summary>
        [Serializable]
        internal sealed class SucceededExecutionMatcher : OptimizedClosures.FSharpFunc<string, SilsCallLifecycle.Entry, bool>
        {
            public int exec;
            public SilsCallPlan call;

            [DebuggerNonUserCode]
            internal SucceededExecutionMatcher(int exec, SilsCallPlan call)
            {
                this.exec = exec;
                this.call = call;
            }

            public override bool Invoke(
                string entryId,
                SilsCallLifecycle.Entry entry)
            {
                if (
                    string.Equals(
                        entry.request2.callId,
                        call.Id)
                    && entry.request2.callerExecId == exec)
                {
                    if (entry.phase.Equals(SilsCallLifecycle.Phase.Succeeded))
                    {
                        return !entry.isReset && entry.ackConfirmed;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when at least one candidate lifecycle entry satisfies the succeeded match for this
        /// call plan and exec id. The candidate must carry a lifecycle state.
        /// </summary>
        [Serializable]
        internal sealed class CandidateCallsChecker : FSharpFunc<SilsCallPlan, bool>
        {
            public SilsControlCommit candidate;
            public int exec;

            [DebuggerNonUserCode]
            internal CandidateCallsChecker(
                SilsControlCommit candidate,
                int exec)
            {
                this.candidate = candidate;
                this.exec = exec;
            }

            public override bool Invoke(SilsCallPlan call)
            {
                SucceededExecutionMatcher matcher =
                    new SucceededExecutionMatcher(exec, call);

                return MapModule.Exists<
                    string,
                    SilsCallLifecycle.Entry
                >(matcher, candidate.ControlState.LifecycleState.Value.entries);
            }
        }

        [Serializable]
        internal sealed partial class CallGuardPairer : FSharpFunc<Tuple<string, int>, Tuple<Tuple<string, int>, bool>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Machine @this;

            public SilsControlCommit candidate;

            /// <summary>
            /// Returns the key with its guard: true only if every call plan of the work has a
            /// confirmed success for this exec id. Example: a work with calls A and B at exec 2 is
            /// guarded only when both have such entries with caller exec id 2; a work with no calls
            /// is always true.
            /// </summary>
            public override Tuple<
                Tuple<string, int>,
                bool
            > Invoke(Tuple<string, int> tupledArg)
            {
                string workId = tupledArg.Item1;
                int exec = tupledArg.Item2;

                FSharpList<SilsCallPlan> calls =
                    ListModule.Filter<SilsCallPlan>(
                        new CallerMatcher(workId),
                        @this.program.Calls);

                CandidateCallsChecker checker =
                    new CandidateCallsChecker(candidate, exec);

                return new Tuple<
                    Tuple<string, int>,
                    bool
                >(
                    new Tuple<string, int>(
                        workId,
                        exec),
                    ListModule.ForAll<SilsCallPlan>(
                        checker,
                        calls));
            }
        }

        /// <summary>
        /// Picks each work's token root id, used to rebuild the snapshot after the production
        /// commit.
        /// </summary>
        [Serializable]
        internal sealed class WorkRootIdSelector : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, int>
        {
            [DebuggerNonUserCode]
            internal WorkRootIdSelector()
            {
            }

            public override int Invoke(
                string workId,
                WorkRuntimeState work)
            {
                return work.tokenRootIdValue;
            }

            internal static readonly WorkRootIdSelector Instance = new WorkRootIdSelector();
        }

        /// <summary>
        /// Assembly form of the retirement step: the same check of root and exec id on the terminal
        /// work, throwing on a mismatch, and the same copy with 0 where the token root is copied.
        /// </summary>
        [Serializable]
        internal sealed class AssemblyRetirementApplier : OptimizedClosures.FSharpFunc<ScanState, SilsAssemblyRetirement, ScanState>
        {
            [DebuggerNonUserCode]
            internal AssemblyRetirementApplier()
            {
            }

            public override ScanState Invoke(
                ScanState kernel,
                SilsAssemblyRetirement intent)
            {
                WorkRuntimeState work =
                    kernel.works[intent.terminalWorkId];

                if (
                    work.tokenRootIdValue != intent.rootId
                    || work.execIdValue != intent.terminalExecId)
                {
                    throw new InvalidOperationException(
                        "SILS_EASSEMBLY: qualified root retirement changed");
                }
                else
                {
                    int scanIndex = kernel.scanIndex;
                    int eligClock = kernel.eligClock;
                    int timeMs = kernel.timeMs;
                    int exitCount = kernel.exitCount;
                    int nextTokenId = kernel.nextTokenId;

                    string workId = intent.terminalWorkId;

                    // Every field but tokenRootIdValue is carried over; 0 clears the root.
                    WorkRuntimeState retired =
                        new WorkRuntimeState(
                            work.phaseValue,
                            work.initialFinishedFlag,
                            work.elapsedMsValue,
                            work.execIdValue,
                            work.prevExecIdValue,
                            work.prevPermitFlag,
                            0,
                            work.tokenSpecIdValue,
                            work.latchMemFlag,
                            work.everDrivenFlag,
                            work.prevLatchPermitFlag,
                            work.latchResumeRequiredFlag,
                            work.blockGenValue,
                            work.eligibleSinceScanValue,
                            work.outputIntentFlag,
                            work.qCommittedValue,
                            work.senseFlagsValue,
                            work.senseTonMsValue,
                            work.senseExecPrevValue,
                            work.callPhasesValues,
                            work.callTargetExecIdValues,
                            work.callCommandExecIdValues,
                            work.callSenseFlagValues,
                            work.callSenseTonMsValues,
                            work.callSenseExecPrevValues,
                            work.pulseEverOnFlag,
                            work.pulseElapsedMsValue,
                            work.pulseLockedOutFlag,
                            work.pulseExpiredFlag,
                            work.normalEverDrivenFlag,
                            work.tailActiveFlag,
                            work.tailElapsedMsValue);

                    // Other kernel fields are kept; Map.Add replaces the work's entry.
                    return new ScanState(
                        scanIndex,
                        eligClock,
                        timeMs,
                        exitCount,
                        nextTokenId,
                        kernel.works.Add(workId, retired),
                        kernel.edgeConsumed,
                        kernel.mergedSubRoots,
                        kernel.batchSubRoots,
                        kernel.traceDroppedRoots,
                        kernel.traceExitedRoots,
                        kernel.traceScrappedRoots,
                        kernel.tokenFields,
                        kernel.workTokenFields,
                        kernel.workTokenOwned,
                        kernel.workWriteMask,
                        kernel.forkWrites,
                        kernel.heteroViolations,
                        kernel.originBootStage);
                }
            }

            internal static readonly AssemblyRetirementApplier Instance = new AssemblyRetirementApplier();
        }

        /// <summary>
        /// Key picker for the assembly path's workExecOwners entries, dropping the count.
        /// </summary>
        [Serializable]
        internal sealed class AssemblyCountKeySelector : FSharpFunc<Tuple<Tuple<string, int>, int>, Tuple<string, int>>
        {
            [DebuggerNonUserCode]
            internal AssemblyCountKeySelector()
            {
            }

            public override Tuple<string, int> Invoke(
                Tuple<Tuple<string, int>, int> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly AssemblyCountKeySelector Instance = new AssemblyCountKeySelector();
        }

        /// <summary>
        /// Assembly path's pairing of each work id with its current exec id.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdCountTupler : FSharpFunc<Tuple<string, WorkRuntimeState>, Tuple<string, int>>
        {
            [DebuggerNonUserCode]
            internal WorkIdCountTupler()
            {
            }

            public override Tuple<string, int> Invoke(
                Tuple<string, WorkRuntimeState> tupledArg)
            {
                string workId = tupledArg.Item1;
                WorkRuntimeState work = tupledArg.Item2;

                return new Tuple<string, int>(
                    workId,
                    work.execIdValue);
            }

            internal static readonly WorkIdCountTupler Instance = new WorkIdCountTupler();
        }

        /// <summary>
        /// Assembly path's match of call plans by caller work id.
        /// </summary>
        [Serializable]
        internal sealed class CallerIdMatcher : FSharpFunc<SilsCallPlan, bool>
        {
            public string id;

            [DebuggerNonUserCode]
            internal CallerIdMatcher(string id)
            {
                this.id = id;
            }

            public override bool Invoke(SilsCallPlan c)
            {
                return string.Equals(c.Caller, id);
            }
        }

        /// <summary>
        /// Same rule as SucceededExecutionMatcher: same call and caller exec id, phase Succeeded,
        /// not reset, acknowledgement confirmed.
        /// </summary>
        [Serializable]
        internal sealed class ExecutionSucceededMatcher : OptimizedClosures.FSharpFunc<string, SilsCallLifecycle.Entry, bool>
        {
            public int exec;
            public SilsCallPlan call;

            [DebuggerNonUserCode]
            internal ExecutionSucceededMatcher(int exec, SilsCallPlan call)
            {
                this.exec = exec;
                this.call = call;
            }

            public override bool Invoke(
                string entryId,
                SilsCallLifecycle.Entry entry)
            {
                if (
                    string.Equals(
                        entry.request2.callId,
                        call.Id)
                    && entry.request2.callerExecId == exec)
                {
                    if (entry.phase.Equals(SilsCallLifecycle.Phase.Succeeded))
                    {
                        return !entry.isReset && entry.ackConfirmed;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when any entry in the captured map is a confirmed success of this call for the exec
        /// id.
        /// </summary>
        [Serializable]
        internal sealed class CallEntriesMatcher : FSharpFunc<SilsCallPlan, bool>
        {
            public FSharpMap<string, SilsCallLifecycle.Entry> entries;
            public int exec;

            [DebuggerNonUserCode]
            internal CallEntriesMatcher(
                FSharpMap<string, SilsCallLifecycle.Entry> entries,
                int exec)
            {
                this.entries = entries;
                this.exec = exec;
            }

            public override bool Invoke(SilsCallPlan call)
            {
                ExecutionSucceededMatcher matcher =
                    new ExecutionSucceededMatcher(exec, call);

                return MapModule.Exists<
                    string,
                    SilsCallLifecycle.Entry
                >(matcher, entries);
            }
        }

        [Serializable]
        internal sealed partial class CallGuardWithEntriesPairer : FSharpFunc<Tuple<string, int>, Tuple<Tuple<string, int>, bool>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Machine @this;

            public FSharpMap<
                string,
                SilsCallLifecycle.Entry
            > entries;

            /// <summary>
            /// Returns the key with its guard: every call plan of the work needs a confirmed
            /// success in the captured entries; a work with no calls is true.
            /// </summary>
            public override Tuple<
                Tuple<string, int>,
                bool
            > Invoke(Tuple<string, int> tupledArg)
            {
                string workId = tupledArg.Item1;
                int exec = tupledArg.Item2;

                FSharpList<SilsCallPlan> calls =
                    ListModule.Filter<SilsCallPlan>(
                        new CallerIdMatcher(workId),
                        @this.program.Calls);

                CallEntriesMatcher matcher =
                    new CallEntriesMatcher(entries, exec);

                return new Tuple<
                    Tuple<string, int>,
                    bool
                >(
                    new Tuple<string, int>(workId, exec),
                    ListModule.ForAll<SilsCallPlan>(matcher, calls));
            }
        }

        /// <summary>
        /// Picks an entry's call exec id, the value listed per caller in the assembly call id map.
        /// </summary>
        [Serializable]
        internal sealed class EntryIdSelector : FSharpFunc<SilsCallLifecycle.Entry, string>
        {
            [DebuggerNonUserCode]
            internal EntryIdSelector()
            {
            }

            public override string Invoke(SilsCallLifecycle.Entry e)
            {
                return e.callExecId4;
            }

            internal static readonly EntryIdSelector Instance = new EntryIdSelector();
        }

        /// <summary>
        /// Turns a group of entries into the group key and its call exec ids without repeats, in
        /// F#'s ordinal string order. Example: c3, c1, c3 give [c1, c3].
        /// </summary>
        [Serializable]
        internal sealed class GroupSortedIdsBuilder : FSharpFunc<Tuple<Tuple<string, int>, FSharpList<SilsCallLifecycle.Entry>>, Tuple<Tuple<string, int>, FSharpList<string>>>
        {
            [DebuggerNonUserCode]
            internal GroupSortedIdsBuilder()
            {
            }

            public override Tuple<
                Tuple<string, int>,
                FSharpList<string>
            > Invoke(Tuple<
                Tuple<string, int>,
                FSharpList<SilsCallLifecycle.Entry>
            > tupledArg)
            {
                Tuple<string, int> key = tupledArg.Item1;
                FSharpList<SilsCallLifecycle.Entry> group = tupledArg.Item2;

                return new Tuple<
                    Tuple<string, int>,
                    FSharpList<string>
                >(
                    key,
                    ListModule.Sort<string>(
                        ListModule.Distinct<string>(
                            ListModule.Map<
                                SilsCallLifecycle.Entry,
                                string
                            >(EntryIdSelector.Instance, group))));
            }

            internal static readonly GroupSortedIdsBuilder Instance = new GroupSortedIdsBuilder();
        }

        /// <summary>
        /// Groups entries by the caller work id and caller exec id from their request.
        /// </summary>
        [Serializable]
        internal sealed class EntryKeySelector : FSharpFunc<SilsCallLifecycle.Entry, Tuple<string, int>>
        {
            [DebuggerNonUserCode]
            internal EntryKeySelector()
            {
            }

            public override Tuple<string, int> Invoke(
                SilsCallLifecycle.Entry e)
            {
                return new Tuple<string, int>(
                    e.request2.callerWorkId,
                    e.request2.callerExecId);
            }

            internal static readonly EntryKeySelector Instance = new EntryKeySelector();
        }

        /// <summary>
        /// Drops the entry key so entries can be grouped by their request.
        /// </summary>
        [Serializable]
        internal sealed class EntryValueSelector : FSharpFunc<Tuple<string, SilsCallLifecycle.Entry>, SilsCallLifecycle.Entry>
        {
            [DebuggerNonUserCode]
            internal EntryValueSelector()
            {
            }

            public override SilsCallLifecycle.Entry Invoke(
                Tuple<string, SilsCallLifecycle.Entry> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly EntryValueSelector Instance = new EntryValueSelector();
        }

        /// <summary>
        /// Picks each work's token root id for the snapshot after the assembly commit.
        /// </summary>
        [Serializable]
        internal sealed class AssemblyRootIdSelector : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, int>
        {
            [DebuggerNonUserCode]
            internal AssemblyRootIdSelector()
            {
            }

            public override int Invoke(
                string workId,
                WorkRuntimeState work)
            {
                return work.tokenRootIdValue;
            }

            internal static readonly AssemblyRootIdSelector Instance = new AssemblyRootIdSelector();
        }

        /// <summary>
        /// Keeps edge groups that are not explicit resets.
        /// </summary>
        [Serializable]
        internal sealed class ImplicitResetPredicate : FSharpFunc<IrEdgeGroup, bool>
        {
            [DebuggerNonUserCode]
            internal ImplicitResetPredicate()
            {
            }

            public override bool Invoke(IrEdgeGroup e)
            {
                return !e.IsExplicitReset;
            }

            internal static readonly ImplicitResetPredicate Instance = new ImplicitResetPredicate();
        }

        /// <summary>
        /// Picks an endpoint's ref.
        /// </summary>
        [Serializable]
        internal sealed class EndpointRefSelector : FSharpFunc<EndpointItem, string>
        {
            [DebuggerNonUserCode]
            internal EndpointRefSelector()
            {
            }

            public override string Invoke(EndpointItem s)
            {
                return s.Ref;
            }

            internal static readonly EndpointRefSelector Instance = new EndpointRefSelector();
        }

        /// <summary>
        /// Lists an edge group's source refs in source order.
        /// </summary>
        [Serializable]
        internal sealed class SourceRefsSelector : FSharpFunc<IrEdgeGroup, FSharpList<string>>
        {
            [DebuggerNonUserCode]
            internal SourceRefsSelector()
            {
            }

            public override FSharpList<string> Invoke(IrEdgeGroup e)
            {
                return ListModule.Map<EndpointItem, string>(
                    EndpointRefSelector.Instance,
                    e.Sources);
            }

            internal static readonly SourceRefsSelector Instance = new SourceRefsSelector();
        }

        /// <summary>
        /// Picks an endpoint's ref, used for edge targets.
        /// </summary>
        [Serializable]
        internal sealed class EndpointTargetSelector : FSharpFunc<EndpointItem, string>
        {
            [DebuggerNonUserCode]
            internal EndpointTargetSelector()
            {
            }

            public override string Invoke(EndpointItem t)
            {
                return t.Ref;
            }

            internal static readonly EndpointTargetSelector Instance = new EndpointTargetSelector();
        }

        /// <summary>
        /// Lists an edge group's target refs; ExpandReachableSources collects these from matching
        /// edges.
        /// </summary>
        [Serializable]
        internal sealed class TargetRefsSelector : FSharpFunc<IrEdgeGroup, FSharpList<string>>
        {
            [DebuggerNonUserCode]
            internal TargetRefsSelector()
            {
            }

            public override FSharpList<string> Invoke(IrEdgeGroup e)
            {
                return ListModule.Map<EndpointItem, string>(
                    EndpointTargetSelector.Instance,
                    e.Targets);
            }

            internal static readonly TargetRefsSelector Instance = new TargetRefsSelector();
        }

        /// <summary>
        /// True when the endpoint's ref is already in the captured set.
        /// </summary>
        [Serializable]
        internal sealed class SeenEndpointMatcher : FSharpFunc<EndpointItem, bool>
        {
            public FSharpSet<string> seen;

            [DebuggerNonUserCode]
            internal SeenEndpointMatcher(FSharpSet<string> seen)
            {
                this.seen = seen;
            }

            public override bool Invoke(EndpointItem s)
            {
                return SetModule.Contains<string>(
                    s.Ref,
                    seen);
            }
        }

        /// <summary>
        /// True when any source of the edge is in the set; an edge with no sources never matches,
        /// so it adds nothing to the reachable set.
        /// </summary>
        [Serializable]
        internal sealed class SeenSourceEdgeMatcher : FSharpFunc<IrEdgeGroup, bool>
        {
            public FSharpSet<string> seen;

            [DebuggerNonUserCode]
            internal SeenSourceEdgeMatcher(FSharpSet<string> seen)
            {
                this.seen = seen;
            }

            public override bool Invoke(IrEdgeGroup e)
            {
                SeenEndpointMatcher matcher = new SeenEndpointMatcher(seen);

                return ListModule.Exists<EndpointItem>(
                    matcher,
                    e.Sources);
            }
        }

        [Serializable]
        internal sealed partial class PendingWorkPredicate : FSharpFunc<string, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Machine @this;

            /// <summary>
            /// A work is pending when it has run at least once (exec id above 0) and its initial
            /// finished flag is not set. The id must be in the kernel, or the lookup throws.
            /// </summary>
            public override bool Invoke(string id)
            {
                WorkRuntimeState work =
                    @this.control.KernelState.works[id];

                if (work.execIdValue > 0)
                {
                    return !work.initialFinishedFlag;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True for a work in the Going phase, or for any work whose tail is still active whatever
        /// its phase.
        /// </summary>
        [Serializable]
        internal sealed class GoingOrFlaggedPredicate : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            [DebuggerNonUserCode]
            internal GoingOrFlaggedPredicate()
            {
            }

            public override bool Invoke(
                string workId,
                WorkRuntimeState w)
            {
                if (w.phaseValue.Equals(Phase.Going))
                {
                    return true;
                }
                else
                {
                    return w.tailActiveFlag;
                }
            }

            internal static readonly GoingOrFlaggedPredicate Instance = new GoingOrFlaggedPredicate();
        }

        [Serializable]
        internal sealed partial class FinishedEndpointPredicate : FSharpFunc<EndpointItem, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Machine @this;

            /// <summary>
            /// True when the endpoint's work is in Finish; the ref must be a work in the kernel.
            /// </summary>
            public override bool Invoke(EndpointItem s)
            {
                return @this.control.KernelState.works[s.Ref]
                    .phaseValue.Equals(Phase.Finish);
            }
        }

        [Serializable]
        internal sealed partial class EndpointCountSelector : FSharpFunc<EndpointItem, int>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Machine @this;

            /// <summary>
            /// Gives the endpoint work's current exec id; the ref must be a work in the kernel.
            /// </summary>
            public override int Invoke(EndpointItem s)
            {
                return @this.control.KernelState.works[s.Ref].execIdValue;
            }
        }

        [Serializable]
        internal sealed partial class UnconsumedEdgePredicate : FSharpFunc<IrEdgeGroup, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Machine @this;

            /// <summary>
            /// An edge is a candidate only when all of its sources are finished; then
            /// RuntimeEngine.isEdgeUnconsumed decides from the kernel's consumed-edge record, the
            /// edge index and the sources' exec ids in source order. An edge with no sources passes
            /// the finished test and is decided with an empty exec id list.
            /// </summary>
            public override bool Invoke(IrEdgeGroup e)
            {
                FinishedEndpointPredicate finished = new FinishedEndpointPredicate(@this);

                bool allFinished =
                    ListModule.ForAll<EndpointItem>(
                        finished,
                        e.Sources);

                if (allFinished)
                {
                    EndpointCountSelector counts = new EndpointCountSelector(@this);

                    return RuntimeEngine.isEdgeUnconsumed(
                        @this.control.KernelState.edgeConsumed,
                        e.EdgeIndex,
                        ListModule.Map<EndpointItem, int>(
                            counts,
                            e.Sources));
                }

                return false;
            }
        }

        [Serializable]
        internal sealed class LiveEntryPredicate : OptimizedClosures.FSharpFunc<string, SilsCallLifecycle.Entry, bool>
        {
            [DebuggerNonUserCode]
            internal LiveEntryPredicate()
            {
            }

            /// <summary>
            /// A reset entry is never live; a terminal entry is live only once its acknowledgement
            /// is confirmed; any other entry is live.
            /// </summary>
            public override bool Invoke(
                string entryId,
                SilsCallLifecycle.Entry entry)
            {
                if (entry.isReset)
                {
                    return false;
                }
                else if (
                    SilsCallLifecycle.isTerminal(
                        entry.phase))
                {
                    return entry.ackConfirmed;
                }
                else
                {
                    return true;
                }
            }

            internal static readonly LiveEntryPredicate Instance = new LiveEntryPredicate();
        }

        [Serializable]
        internal sealed partial class FinishedWorkPredicate : FSharpFunc<string, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Machine @this;

            /// <summary>
            /// A work is finished when it is in Finish and has run at least once; Finish with exec
            /// id 0 does not count. The id must be in the kernel.
            /// </summary>
            public override bool Invoke(string id)
            {
                WorkRuntimeState work =
                    @this.control.KernelState.works[id];

                if (work.phaseValue.Equals(Phase.Finish))
                {
                    return work.execIdValue > 0;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Converts one sensor value to a scalar via SilsIrCompiler.scalar, keeping its channel.
        /// </summary>
        [Serializable]
        internal sealed class ScalarSensorConverter : FSharpFunc<Tuple<string, PlantValue>, Tuple<string, ScalarValue>>
        {
            [DebuggerNonUserCode]
            internal ScalarSensorConverter()
            {
            }

            public override Tuple<
                string,
                ScalarValue
            > Invoke(Tuple<string, PlantValue> tupledArg)
            {
                string channel = tupledArg.Item1;
                PlantValue value = tupledArg.Item2;

                return new Tuple<string, ScalarValue>(
                    channel,
                    SilsIrCompiler.scalar(value));
            }

            internal static readonly ScalarSensorConverter Instance = new ScalarSensorConverter();
        }

        /// <summary>
        /// Yields one device's sensor outputs as (channel, scalar) pairs. The sequence is lazy, so
        /// conversion happens only when it is enumerated.
        /// </summary>
        [Serializable]
        internal sealed class SensorScalarEnumerator : FSharpFunc<Tuple<string, PlantSnapshot>, IEnumerable<Tuple<string, ScalarValue>>>
        {
            [DebuggerNonUserCode]
            internal SensorScalarEnumerator()
            {
            }

            public override IEnumerable<Tuple<
                string,
                ScalarValue
            >> Invoke(
                Tuple<string, PlantSnapshot> tupledArg)
            {
                PlantSnapshot plantSnapshot = tupledArg.Item2;

                return SeqModule.Map<
                    Tuple<string, PlantValue>,
                    Tuple<string, ScalarValue>
                >(
                    ScalarSensorConverter.Instance,
                    MapModule.ToSeq<string, PlantValue>(plantSnapshot.SensorOutputs));
            }

            internal static readonly SensorScalarEnumerator Instance =
                new SensorScalarEnumerator();
        }
    }
}
