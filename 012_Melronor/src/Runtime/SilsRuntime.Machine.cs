using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsRuntime
    {
        public partial class Machine
        {
            /// <summary>The plant image the last evaluated scan observed.</summary>
            internal FSharpMap<string, PlantSnapshot> observedDevices;

            public Machine(SilsProgram program, string runId, string documentKey)
            {
                this.runId = runId;
                this.program = program;
                this.documentKey = documentKey;
                syncRoot = new object();
                // One plant machine per plant model, keyed by its instance id.
                plants = MapModule.OfList<string, PlantIrRuntime.PlantMachine>(
                    ListModule.Map<PlantProgram, Tuple<string, PlantIrRuntime.PlantMachine>>(
                        new PlantMachineFactory { @this = this },
                        program.Plants));
                monitorEnabled = false;
                monitorPending = new List<ControlRuntimeDecision>();
                monitorCommitted = FSharpList<ControlRuntimeDecision>.Empty;
                monitorDropped = 0;
                monitorCommittedDropped = 0;
                monitorRecordedScan = null;
                plcDirectiveHistory = new Queue<PlcStepDirective>();
                plcDirectivesDropped = 0;
                plcObserverOpt = null;
                plcObserverAttempted = false;
                plcLastObservedOverlay = null;
                control = SilsControl.initialize(program);
                devices = MapModule.Map<string, PlantIrRuntime.PlantMachine, PlantSnapshot>(
                    PlantStateReader.Instance,
                    plants);
                observedDevices = devices;
                // A production or assembly policy needs its state in place before the first scan.
                productionState = program.Production is null
                    ? null
                    : FSharpOption<SilsProductionState>.Some(
                        SilsProduction.initialize(program.Production.Value, program.Plants, devices));
                assemblyProductionState = program.AssemblyProduction is null
                    ? null
                    : FSharpOption<SilsAssemblyState>.Some(
                        SilsAssemblyProduction.initialize(program.AssemblyProduction.Value, program.Ir, program.Plants, devices));
                sequence = 0L;
                scan = 0L;
                status = "READY";
                fault = null;
                failed = false;
                journal = new List<SilsJournalEvent>();
                receipts = new Dictionary<string, SilsCommandReceipt>();
                pending = new Queue<string>();
                pendingLatchResumes = new Dictionary<string, int>();
                pendingLatchIds = new Queue<Tuple<string, string>>();
                callCommandQueue = new Queue<SilsCallLifecycle.Command>();
                queuedCallCommands = new Dictionary<string, SilsCallLifecycle.Command>();
                callCommandResults = MapModule.Empty<string, SilsCallLifecycle.CommandReceipt>();
                sequenceProgress = MapModule.OfList<string, bool>(
                    ListModule.Map<SilsSensorSequence, Tuple<string, bool>>(
                        SensorSequenceKeyer.Instance,
                        program.ExecutionOptions.SensorSequences));
                confirmedProducts = MapModule.Empty<string, Tuple<long, int>>();
                attemptId = runId + "/1";
                lastFrame = FSharpOption<SilsFrame>.Some(snapshot(status, fault));
            }

            /// <summary>
            /// Queues a run command. START opens the admission gate, STOP closes it and lets the
            /// equipment come to rest, RESUME releases a latched work (target, block generation).
            /// A repeated id with the same generation and kind returns the first receipt; a reused
            /// id with other content is rejected. Accepted commands apply at the next scan.
            /// </summary>
            public SilsCommandReceipt Command(string id, string generation, string kind, FSharpOption<string> target, FSharpOption<int> blockGen)
            {
                lock (syncRoot)
                {
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        throw new ArgumentException("SILS_ECOMMAND: command id required", nameof(id));
                    }

                    if (receipts.TryGetValue(id, out SilsCommandReceipt existing))
                    {
                        if (string.Equals(existing.receiptGeneration, generation) && string.Equals(existing.receiptKind, kind))
                        {
                            return existing;
                        }

                        return new SilsCommandReceipt(id, generation, kind, "REJECTED", null);
                    }

                    SilsCommandReceipt receipt;
                    if (failed)
                    {
                        receipt = new SilsCommandReceipt(id, generation, kind, "REJECTED", null);
                    }
                    else if (string.Equals(kind, "START") || string.Equals(kind, "STOP"))
                    {
                        receipt = new SilsCommandReceipt(id, generation, kind, "QUEUED", null);
                        pending.Enqueue(id);
                    }
                    else if (string.Equals(kind, "RESUME"))
                    {
                        FSharpOption<string> workId = target is null ? null : resolveWorkId(target.Value);
                        if (workId is null || blockGen is null)
                        {
                            receipt = new SilsCommandReceipt(id, generation, kind, "REJECTED", null);
                        }
                        else
                        {
                            receipt = new SilsCommandReceipt(id, generation, kind, "QUEUED", null);
                            pendingLatchResumes[workId.Value] = blockGen.Value;
                            pendingLatchIds.Enqueue(new Tuple<string, string>(id, workId.Value));
                        }
                    }
                    else
                    {
                        receipt = new SilsCommandReceipt(id, generation, kind, "REJECTED", null);
                    }

                    receipts[id] = receipt;
                    append("COMMAND", id, kind + ":" + receipt.receiptStatus, 0L);
                    return receipt;
                }
            }

            /// <summary>
            /// Queues a call-lifecycle command for the next scan. Returns a receipt at once when the
            /// command is refused or already has a result; none when it was queued.
            /// </summary>
            public FSharpOption<SilsCallLifecycle.CommandReceipt> QueueCallCommand(SilsCallLifecycle.Command command)
            {
                lock (syncRoot)
                {
                    FSharpOption<SilsCallLifecycle.CommandReceipt> known =
                        MapModule.TryFind<string, SilsCallLifecycle.CommandReceipt>(command.commandId, callCommandResults);
                    if (known is not null)
                    {
                        return known;
                    }

                    if (failed || !string.Equals(command.runId5, runId) || program.CallLifecycle is null)
                    {
                        return FSharpOption<SilsCallLifecycle.CommandReceipt>.Some(
                            SilsCallLifecycle.receipt(scan, command, "REJECTED", FSharpOption<string>.Some(failed ? "RUN_FAILED" : "RUN_MISMATCH")));
                    }

                    if (queuedCallCommands.TryGetValue(command.commandId, out SilsCallLifecycle.Command queued))
                    {
                        return queued.Equals(command)
                            ? null
                            : FSharpOption<SilsCallLifecycle.CommandReceipt>.Some(
                                SilsCallLifecycle.receipt(scan, command, "REJECTED", FSharpOption<string>.Some("DUPLICATE_ID")));
                    }

                    queuedCallCommands[command.commandId] = command;
                    callCommandQueue.Enqueue(command);
                    return null;
                }
            }

            public SilsFrame ReadState()
            {
                lock (syncRoot)
                {
                    return snapshot(status, fault);
                }
            }

            public FSharpList<SilsJournalEvent> ReadEvents(long afterSequence)
            {
                lock (syncRoot)
                {
                    return ListModule.Filter<SilsJournalEvent>(
                        new AfterSequencePredicate(afterSequence),
                        SeqModule.ToList<SilsJournalEvent>(journal));
                }
            }

            public SilsFrame ReadCalls()
            {
                return ReadState();
            }

            public FSharpList<SilsCallLifecycle.CommandReceipt> ReadCallCommandResults()
            {
                lock (syncRoot)
                {
                    return ListModule.Map<Tuple<string, SilsCallLifecycle.CommandReceipt>, SilsCallLifecycle.CommandReceipt>(
                        ReceiptItemSelector.Instance,
                        MapModule.ToList<string, SilsCallLifecycle.CommandReceipt>(callCommandResults));
                }
            }

            public Tuple<SilsFrame, FSharpOption<SilsProductionState>> ReadProduction()
            {
                lock (syncRoot)
                {
                    return new Tuple<SilsFrame, FSharpOption<SilsProductionState>>(snapshot(status, fault), productionState);
                }
            }

            public Tuple<SilsFrame, FSharpList<SilsProductObservation>> ReadProducts()
            {
                lock (syncRoot)
                {
                    SilsFrame frame = snapshot(status, fault);
                    return new Tuple<SilsFrame, FSharpList<SilsProductObservation>>(
                        frame,
                        ListModule.Map<SilsProductBinding, SilsProductObservation>(
                            new ProductObservationBuilder(this, frame),
                            program.ProductBindings));
                }
            }

            /// <summary>
            /// One scan: apply queued commands, evaluate control on the current plant sensors,
            /// drive the plants with the new outputs (plus the given disturbances per plant
            /// instance), journal the plant events, then advance the scan. A fault stops the run
            /// for good; later steps return the faulted frame unchanged.
            /// </summary>
            public SilsFrame Step(FSharpMap<string, FSharpMap<string, FSharpList<PlantDisturbance>>> disturbances)
            {
                lock (syncRoot)
                {
                    if (failed)
                    {
                        return snapshot(status, fault);
                    }

                    FSharpMap<string, FSharpMap<string, FSharpList<PlantDisturbance>>> given =
                        disturbances ?? MapModule.Empty<string, FSharpMap<string, FSharpList<PlantDisturbance>>>();

                    if (!MapModule.Filter<string, FSharpMap<string, FSharpList<PlantDisturbance>>>(new UnknownPlantPredicate(this), given).IsEmpty)
                    {
                        throw new ArgumentException("SILS_EDISTURBANCE: disturbance for an unknown plant instance", nameof(disturbances));
                    }

                    // Run commands take effect at this scan boundary.
                    while (pending.Count > 0)
                    {
                        string id = pending.Dequeue();
                        SilsCommandReceipt queued = receipts[id];
                        if (string.Equals(queued.receiptKind, "START"))
                        {
                            status = "RUNNING";
                        }
                        else if (string.Equals(queued.receiptKind, "STOP"))
                        {
                            status = "STOPPING";
                        }

                        receipts[id] = new SilsCommandReceipt(id, queued.receiptGeneration, queued.receiptKind, "APPLIED", FSharpOption<long>.Some(scan));
                    }

                    while (pendingLatchIds.Count > 0)
                    {
                        Tuple<string, string> latch = pendingLatchIds.Dequeue();
                        SilsCommandReceipt queued = receipts[latch.Item1];
                        receipts[latch.Item1] = new SilsCommandReceipt(latch.Item1, queued.receiptGeneration, queued.receiptKind, "APPLIED", FSharpOption<long>.Some(scan));
                    }

                    FSharpMap<string, int> latchResumes =
                        MapModule.OfSeq<string, int>(
                            SeqModule.Map<KeyValuePair<string, int>, Tuple<string, int>>(
                                KeyValueToTupleConverter.Instance,
                                pendingLatchResumes));
                    pendingLatchResumes.Clear();

                    FSharpList<SilsCallLifecycle.Command> commands = SeqModule.ToList<SilsCallLifecycle.Command>(callCommandQueue);
                    callCommandQueue.Clear();
                    queuedCallCommands.Clear();

                    // STOP cancels every call still open, once.
                    bool stopping = string.Equals(status, "STOPPING");
                    if (stopping && control.LifecycleState is not null)
                    {
                        commands = ListModule.Append<SilsCallLifecycle.Command>(
                            commands,
                            ListModule.Choose<Tuple<string, SilsCallLifecycle.Entry>, SilsCallLifecycle.Command>(
                                new CancelCommandBuilder(this),
                                MapModule.ToList<string, SilsCallLifecycle.Entry>(
                                    MapModule.Filter<string, SilsCallLifecycle.Entry>(
                                        ActiveEntryPredicate.Instance,
                                        control.LifecycleState.Value.entries))));
                    }

                    bool gate = string.Equals(status, "RUNNING");
                    FSharpOption<string> terminalCause = stopping ? FSharpOption<string>.Some("STOP") : null;
                    // The production observers compare this scan's plant image with the one the
                    // previous scan evaluated (one period earlier), not with the current one.
                    FSharpMap<string, PlantSnapshot> previousDevices = observedDevices;
                    FSharpOption<string> stepFault = null;

                    try
                    {
                        SilsControlCommit commit = evaluateControl(commands, latchResumes, gate, terminalCause, previousDevices);
                        control = commit.ControlState;
                        stepFault = commit.FaultMessage;

                        foreach (SilsCallLifecycle.CommandReceipt r in control.LifecycleReceiptList)
                        {
                            callCommandResults = callCommandResults.Add(r.receiptId, r);
                        }

                        observedDevices = devices;
                        devices = MapModule.OfList<string, PlantSnapshot>(
                            ListModule.Map<PlantProgram, Tuple<string, PlantSnapshot>>(
                                new PlantStepper(this, given),
                                program.Plants));

                        // Plant events enter the journal in offset order, then by plant id.
                        FSharpList<Tuple<long, string, string, string>> plantEvents =
                            ListModule.Sort<Tuple<long, string, string, string>>(
                                ListModule.Map<Tuple<string, PlantEvent>, Tuple<long, string, string, string>>(
                                    FlatEventProjector.Instance,
                                    ListModule.Collect<Tuple<string, PlantSnapshot>, Tuple<string, PlantEvent>>(
                                        SnapshotEventTagger.Instance,
                                        MapModule.ToList<string, PlantSnapshot>(devices))));
                        foreach (Tuple<long, string, string, string> e in plantEvents)
                        {
                            append(e.Item3, e.Item2 + "/" + e.Item4, "", e.Item1);
                        }

                        if (stepFault is null)
                        {
                            foreach (Tuple<string, PlantSnapshot> d in MapModule.ToList<string, PlantSnapshot>(devices))
                            {
                                FSharpList<string> axisFaults =
                                    ListModule.Choose<Tuple<string, PlantAxisState>, string>(
                                        new AxisFaultDescriber(d.Item1),
                                        MapModule.ToList<string, PlantAxisState>(d.Item2.Axes));
                                if (!axisFaults.IsEmpty)
                                {
                                    stepFault = FSharpOption<string>.Some(axisFaults.Head);
                                    break;
                                }
                            }
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        stepFault = FSharpOption<string>.Some(ex.Message);
                    }

                    scan = scan + 1L;
                    sequence = sequence + 1L;

                    if (stepFault is not null)
                    {
                        failed = true;
                        fault = stepFault;
                        status = "FAULTED";
                        append("FAULT", runId, stepFault.Value, 0L);
                    }
                    else
                    {
                        // A product is confirmed the first time its terminal work has finished
                        // for its root and the product has left the conveyor.
                        SilsFrame current = snapshot(status, fault);
                        foreach (SilsProductObservation o in ListModule.Map<SilsProductBinding, SilsProductObservation>(new ProductObservationBuilder(this, current), program.ProductBindings))
                        {
                            if (o.LogicalTerminalCompleted && o.PhysicalReleased && !o.HandoffConfirmed)
                            {
                                confirmedProducts = confirmedProducts.Add(o.Binding.Id, new Tuple<long, int>(scan, o.TerminalExecId));
                                append("PRODUCT_CONFIRMED", o.Binding.Id, "", 0L);
                            }
                        }

                        if (stopping && stopped())
                        {
                            status = "STOPPED";
                        }
                    }

                    lastFrame = FSharpOption<SilsFrame>.Some(snapshot(status, fault));
                    return lastFrame.Value;
                }
            }
        }

        internal sealed partial class PlantReadyCheck
        {
            internal PlantReadyCheck(Machine @this)
            {
                this.@this = @this;
            }
        }

        internal sealed partial class FinishedEndpointPredicate
        {
            internal FinishedEndpointPredicate(Machine @this)
            {
                this.@this = @this;
            }
        }

        internal sealed partial class CallGuardPairer
        {
            internal CallGuardPairer(Machine @this, SilsControlCommit candidate)
            {
                this.@this = @this;
                this.candidate = candidate;
            }
        }

        internal sealed partial class CallGuardWithEntriesPairer
        {
            internal CallGuardWithEntriesPairer(Machine @this, FSharpMap<string, SilsCallLifecycle.Entry> entries)
            {
                this.@this = @this;
                this.entries = entries;
            }
        }

        /// <summary>
        /// Collects the control decisions of the scan being evaluated when monitoring is on.
        /// </summary>
        [Serializable]
        internal sealed class MonitorDecisionCollector : FSharpFunc<ControlRuntimeDecision, Unit>
        {
            public Machine machine;

            internal MonitorDecisionCollector(Machine machine)
            {
                this.machine = machine;
            }

            public override Unit Invoke(ControlRuntimeDecision d)
            {
                machine.monitorPending.Add(d);
                return null;
            }
        }

        internal sealed partial class EndpointCountSelector
        {
            internal EndpointCountSelector(Machine @this)
            {
                this.@this = @this;
            }
        }
    }
}
