using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.Runtime
{
    public partial class OperatorSession
    {
        /// <summary>The api ids of the running auto feeds, with what each one waits for.</summary>
        public FSharpList<OperatorAutoFeed> AutoFeed
        {
            get
            {
                List<OperatorAutoFeed> feeds = new List<OperatorAutoFeed>();
                foreach (string apiId in this.autoFeed)
                {
                    Tuple<string, string, FSharpList<OperatorStopTerm>> waiting = null;
                    feeds.Add(new OperatorAutoFeed(apiId, this.autoWait.TryGetValue(apiId, out waiting) ? FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>.Some(waiting) : null));
                }
                return SeqModule.ToList<OperatorAutoFeed>(feeds);
            }
        }

        /// <summary>The observed inputs, carrying their current values (the declared default until set).</summary>
        public FSharpList<Tuple<string, ScalarValue>> Inputs
        {
            get
            {
                List<Tuple<string, ScalarValue>> values = new List<Tuple<string, ScalarValue>>();
                foreach (IrScopedObserve o in this.ir.Observes)
                {
                    ScalarValue stored = null;
                    ScalarValue value = this.inputs.TryGetValue(o.QualifiedName, out stored) ? stored : Operators.DefaultArg<ScalarValue>(o.Field.DefaultValue, ScalarValue.UnmeasuredValue);
                    values.Add(new Tuple<string, ScalarValue>(o.QualifiedName, value));
                }
                return SeqModule.ToList<Tuple<string, ScalarValue>>(values);
            }
        }

        /// <summary>The panel picture: unit lamps, api lamps, system lamps, the tower, sensors and faults.</summary>
        public OperatorLamps Lamps()
        {
            FSharpList<string> faults = this.faults();
            bool running = this.activelyRunning() != null;
            bool estop = this.estopLatched || this.estopSwitch;
            bool alarm = faults.TailOrNull != null;
            bool atOrigin = this.atOrigin();
            bool ready = !estop && !alarm && !this.holdPermit && atOrigin;
            OperatorSystemLamps system = new OperatorSystemLamps(string.Equals(this.mode, "auto"), string.Equals(this.mode, "manual"), ready, running, this.autoRunActive, atOrigin, this.estopLatched, this.estopSwitch, alarm, this.alarmAcked, this.holdPermit, this.doneCount, this.lastCycleScans * this.period, this.scan());
            // Tower: red on an emergency stop or fault, green while running, yellow while held,
            // blue when ready.
            Tuple<bool, bool, bool, bool> tower = new Tuple<bool, bool, bool, bool>(estop || alarm, running, this.holdPermit || this.running() != null && !running, ready && !running);
            return new OperatorLamps(
                ListModule.Map<HmiUnit, OperatorUnitLamp>(new ApiRequestFilters.OperatorUnitLampBuilder(this), this.plan.Units),
                ListModule.Map<HmiApiBinding, OperatorApiLamp>(new ApiRequestFilters.ApiLampBuilder(this), this.controllerApis),
                system, tower, this.Inputs, faults);
        }

        /// <summary>
        /// One operator scan: pending cancels abort their rounds, waiting and new requests pass
        /// admission and start their command work, running requests settle (DONE when the observed
        /// work finished a new execution, HELD when a hold check is lost), auto feeds re-arm, and
        /// MILS advances one scan under the mode permit and the run gate.
        /// </summary>
        public MilsStepOutcome Step()
        {
            OperatorSession self = this;
            FSharpSet<string> starts = SetModule.Empty<string>();
            FSharpSet<string> aborts = SetModule.Empty<string>();
            FSharpSet<string> resets = SetModule.Empty<string>();
            // Cancels: the round of the request is aborted and the request ends CANCELLED.
            foreach (Tuple<string, string, string> cancel in this.pendingAborts)
            {
                FSharpOption<OperatorRequest> found = SeqModule.TryFind<OperatorRequest>(new ApiRequestFilters.RequestIdMatcher(cancel.Item1), this.requests);
                if (found == null)
                {
                    continue;
                }
                OperatorRequest request = found.Value;
                if (self.live(request))
                {
                    aborts = SetModule.Union<string>(aborts, new FSharpSet<string>(ListModule.Filter<string>(new ApiRequestFilters.IsGoingPredicate(this), self.roundWorks(request.apiField))));
                }
                if (self.live(request) || string.Equals(request.StatusField, "QUEUED") || string.Equals(request.StatusField, "REQUESTED"))
                {
                    self.setState(request, "CANCELLED", cancel.Item2, cancel.Item3);
                }
            }
            this.pendingAborts.Clear();
            foreach (KeyValuePair<string, string> abort in this.pendingWorkAborts)
            {
                aborts = aborts.Add(abort.Key);
                this.estopSuspendedWorks.Remove(abort.Key);
            }
            this.pendingWorkAborts.Clear();
            // Auto feeds: an idle production/cycle api with nothing waiting gets its next round.
            foreach (string apiId in SeqModule.ToList<string>(this.autoFeed))
            {
                FSharpOption<HmiApiBinding> found = ListModule.TryFind<HmiApiBinding>(new ApiRequestFilters.ApiIdMatcher(apiId), this.controllerApis);
                if (found == null || self.liveOf(found.Value) != null || self.waitingOf(found.Value) != null)
                {
                    continue;
                }
                HmiApiBinding api = found.Value;
                FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> verdict = self.admissionFor(api);
                FSharpOption<string> commandId = self.commandIr(api);
                if (verdict == null && commandId != null && !self.phase(commandId.Value).Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer))
                {
                    verdict = FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>.Some(new Tuple<string, string, FSharpList<OperatorStopTerm>>("COMMAND", api.CommandWork + " is not Ready", FSharpList<OperatorStopTerm>.Empty));
                }
                if (verdict != null)
                {
                    // The feed waits at its cursor until the round can run.
                    this.autoWait[apiId] = verdict.Value;
                    continue;
                }
                this.autoWait.Remove(apiId);
                this.autoSerial += 1;
                self.invoke(api.Name, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("AUTO-%06d")).Invoke(this.autoSerial), "", "auto");
            }
            // Admission: queued requests first (in arrival order), then new ones.
            HashSet<string> startedApis = new HashSet<string>(StringComparer.Ordinal);
            foreach (OperatorRequest request in SeqModule.ToList<OperatorRequest>(SeqModule.Filter<OperatorRequest>(ApiRequestFilters.IsRequestedOrQueued.Instance, this.requests)))
            {
                HmiApiBinding api = request.apiField;
                FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> verdict = startedApis.Contains(api.ApiId) ? FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>.Some(new Tuple<string, string, FSharpList<OperatorStopTerm>>("BUSY", api.Name + " is already starting", FSharpList<OperatorStopTerm>.Empty)) : self.admissionFor(api);
                // A device away from its origin holds a request only while a round runs (the feed
                // queues a busy api's request and runs any other, as verify.run does); else the
                // checks after the origin's decide.
                if (verdict != null && string.Equals(verdict.Value.Item1, "NOT_AT_ORIGIN") && self.running() == null)
                    verdict = ApiRequestFilters.FirstFailedCheck(ListModule.OfArray(new[] { ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(new ApiRequestFilters.BusyOrHeldCheck(this)), new ApiRequestFilters.GuardCheck(this, api) }));
                // A queued request starts once its command work is ready again: a finish it hands on is handed on.
                FSharpOption<string> queuedCommand = string.Equals(request.StatusField, "QUEUED") ? self.commandIr(api) : null;
                if (verdict == null && queuedCommand != null && RuntimeEngine.handingOn(this.ir, this.mils.state, queuedCommand.Value)) verdict = FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>.Some(new Tuple<string, string, FSharpList<OperatorStopTerm>>("BUSY", api.CommandWork + " is not Ready", FSharpList<OperatorStopTerm>.Empty));
                if (verdict != null)
                {
                    Tuple<string, string, FSharpList<OperatorStopTerm>> v = verdict.Value;
                    // A queueable request waits while the api is busy, or while a round runs with a
                    // device away from its origin (as verify.run queues it); anything else is refused.
                    if ((string.Equals(v.Item1, "BUSY") || string.Equals(v.Item1, "NOT_AT_ORIGIN") && self.running() != null) && string.Equals(request.lifetimeField, "TOKENLESS_API_ROUND_1"))
                    {
                        if (!string.Equals(request.StatusField, "QUEUED"))
                        {
                            request.FromQueueField = true;
                            self.setStateWith(request, "QUEUED", v.Item1, v.Item2, v.Item3);
                        }
                    }
                    else
                    {
                        self.refuse(request, v.Item1, v.Item2, v.Item3);
                    }
                    continue;
                }
                FSharpOption<string> commandId = self.commandIr(api);
                FSharpOption<string> observeId = self.observeIr(api);
                FSharpOption<WorkRuntimeState> command = commandId != null ? MapModule.TryFind<string, WorkRuntimeState>(commandId.Value, this.mils.state.works) : null;
                FSharpOption<WorkRuntimeState> observe = observeId != null ? MapModule.TryFind<string, WorkRuntimeState>(observeId.Value, this.mils.state.works) : null;
                request.AcceptedScanField = self.scan();
                request.CommandExecBeforeField = command != null ? command.Value.execIdValue : 0;
                request.ObserveExecBeforeField = observe != null ? observe.Value.execIdValue : 0;
                if (string.Equals(api.Role, "production") || string.Equals(api.Role, "cycle"))
                {
                    this.productSeq += 1;
                    request.ProductSeqField = this.productSeq;
                }
                self.addLedger(request, "ACCEPTED", "", "mailbox → SCAN-1", FSharpList<OperatorStopTerm>.Empty);
                self.setState(request, "RUNNING", "", "");
                startedApis.Add(api.ApiId);
                if (commandId != null)
                {
                    starts = starts.Add(commandId.Value);
                }
                // A reset round clears its works at the boundary.
                if (string.Equals(api.Role, "reset"))
                {
                    resets = SetModule.Union<string>(resets, new FSharpSet<string>(self.roundWorks(api)));
                }
            }
            foreach (string entry in this.pendingModelStarts)
            {
                starts = starts.Add(entry);
            }
            this.pendingModelStarts.Clear();
            FSharpList<OperatorRequest> active = self.liveRequests();
            // A live production or cycle round (or, in auto mode, an "other" round) runs its
            // flow unattended for the scan.
            bool autoRun = ListModule.Exists<OperatorRequest>(new ApiRequestFilters.ProductionOrCycleRequest(this), active);
            MilsScanInput input = self.scanInputWith(starts, aborts, resets, autoRun, active);
            ScanState before = this.mils.state;
            FSharpSet<string> faultedBefore = new FSharpSet<string>(self.faults());
            FSharpOption<FSharpMap<string, int>> latchResumes = null;
            if (this.pendingLatchResumes.Count > 0)
            {
                FSharpMap<string, int> resumes = MapModule.Empty<string, int>();
                foreach (KeyValuePair<string, int> r in this.pendingLatchResumes)
                {
                    resumes = resumes.Add(r.Key, r.Value);
                }
                latchResumes = FSharpOption<FSharpMap<string, int>>.Some(resumes);
            }
            MilsStepOutcome outcome = this.mils.Step(input, latchResumes);
            if (outcome.Blocked != null)
            {
                // Nothing changed: the requests started here wait for the next scan.
                return outcome;
            }
            this.pendingLatchResumes.Clear();
            // A fault that was not there before raises the alarm again.
            foreach (string fault in self.faults())
            {
                if (!faultedBefore.Contains(fault))
                {
                    this.alarmAcked = false;
                }
            }
            // Output events: a work entering or leaving Going switches its output.
            foreach (IrWork w in this.ir.Works)
            {
                FSharpOption<WorkRuntimeState> was = MapModule.TryFind<string, WorkRuntimeState>(w.Id, before.works);
                FSharpOption<WorkRuntimeState> now = MapModule.TryFind<string, WorkRuntimeState>(w.Id, this.mils.state.works);
                if (was != null && now != null)
                {
                    bool wasOn = was.Value.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer);
                    bool isOn = now.Value.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer);
                    if (wasOn != isOn)
                    {
                        FSharpOption<string> shown = MapModule.TryFind<string, string>(w.Id, this.displayedId);
                        this.outputEvents.Add(new OperatorOutputEvent(self.scan(), shown != null ? shown.Value : w.Id, isOn));
                    }
                }
            }
            while (this.outputEvents.Count > 4096)
            {
                this.outputEvents.RemoveAt(0);
            }
            // Settle the live requests against the new state.
            FSharpRef<FSharpOption<MilsScanInput>> cachedInput = new FSharpRef<FSharpOption<MilsScanInput>>(null);
            ApiRequestFilters.WorkHoldLostResolver holdLost = new ApiRequestFilters.WorkHoldLostResolver(this, cachedInput, new Dictionary<string, FSharpOption<Tuple<string, FSharpOption<string>, FSharpList<OperatorStopTerm>>>>(StringComparer.Ordinal));
            foreach (OperatorRequest request in active)
            {
                HmiApiBinding api = request.apiField;
                FSharpList<string> works = self.roundWorks(api);
                self.recordSpans(request, works, before);
                FSharpOption<string> observeId = self.observeIr(api);
                FSharpOption<WorkRuntimeState> observe = observeId != null ? MapModule.TryFind<string, WorkRuntimeState>(observeId.Value, this.mils.state.works) : null;
                if (observe != null && observe.Value.phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer) && observe.Value.execIdValue > request.ObserveExecBeforeField)
                {
                    request.DoneScanField = self.scan();
                    if (string.Equals(api.Role, "production") || string.Equals(api.Role, "cycle"))
                    {
                        this.doneCount += 1;
                        this.lastCycleScans = self.scan() - request.AcceptedScanField;
                    }
                    self.setState(request, "DONE", "", "");
                    continue;
                }
                FSharpOption<Tuple<string, FSharpOption<string>, FSharpList<OperatorStopTerm>>> lost = ListModule.TryPick<string, Tuple<string, FSharpOption<string>, FSharpList<OperatorStopTerm>>>(holdLost, ListModule.Filter<string>(new ApiRequestFilters.IsGoingPredicate(this), works));
                if (lost != null)
                {
                    if (!string.Equals(request.StatusField, "HELD") || !string.Equals(request.HeldCodeField, lost.Value.Item1))
                    {
                        request.HeldCodeField = lost.Value.Item1;
                        self.setStateWith(request, "HELD", lost.Value.Item1, Operators.DefaultArg<string>(lost.Value.Item2, self.termsNote(lost.Value.Item3)), lost.Value.Item3);
                    }
                }
                else if (string.Equals(request.StatusField, "HELD"))
                {
                    request.HeldCodeField = "";
                    self.setState(request, "RUNNING", "", "hold cleared");
                }
            }
            // The PLC mirror of this scan.
            this.plcDirectives.Enqueue(new PlcStepDirective(self.scan(), this.mode, this.estopSwitch, this.estopLatched, this.holdPermit, self.atOrigin(), input.starts, input.aborts, input.resets, new FSharpSet<string>(SeqModule.Choose<KeyValuePair<string, WorkRuntimeState>, string>(ApiRequestFilters.FinishedIdSelector.Instance, this.mils.state.works)), false, input.observations, input.variables, MapModule.Empty<string, ScalarValue>()));
            while (this.plcDirectives.Count > 4096)
            {
                this.plcDirectives.Dequeue();
                this.plcDirectivesDropped += 1;
            }
            // A model preview ends with a scan that neither began nor ended with a work Going nor
            // started one (a work that finishes leaves one scan before its successor starts; one
            // that finishes in its start scan, TryCompleteWork, takes a new execution in it).
            if (this.modelPreviewActive && !MapModule.Exists<string, WorkRuntimeState>(ApiRequestFilters.IsWorkGoingByName.Instance, before.works) && !MapModule.Exists<string, WorkRuntimeState>(FuncConvert.FromFunc((string id, WorkRuntimeState w) => w.phaseValue.Equals(Phase.Going) || w.execIdValue != before.works[id].execIdValue), this.mils.state.works))
            {
                this.modelPreviewActive = false;
            }
            return outcome;
        }

        /// <summary>
        /// The operator commands: SET_MODE (a = "auto"/"manual"), SAFETY_INVALIDATE (the
        /// emergency stop switch, on/off), CANCEL_ROUND, HOLD_PERMIT, RELEASE, ALARM_ACK and
        /// LATCH_RESUME (target work, optional block generation). Effects apply at the next Step.
        /// </summary>
        public OperatorReceipt Command(string id, string kind, string a, bool on, string target, FSharpOption<int> blockGen)
        {
            OperatorSession self = this;
            if (string.Equals(kind, "SET_MODE"))
            {
                if (!string.Equals(a, "auto") && !string.Equals(a, "manual"))
                {
                    return self.receipt(id, kind, "REJECTED", "INVALID", "mode must be auto or manual");
                }
                FSharpOption<OperatorRequest> live = self.running();
                if (live != null && !string.Equals(a, this.mode))
                {
                    return self.receipt(id, kind, "REJECTED", "BUSY", live.Value.apiField.Name + " is running; the mode changes between rounds");
                }
                if (!string.Equals(a, "auto"))
                {
                    this.autoRunActive = false;
                    self.stopAllAuto("MODE", "auto feed stopped: mode " + a);
                }
                this.mode = a;
                return self.receipt(id, kind, "ACCEPTED", "", "mode " + a);
            }
            if (string.Equals(kind, "SAFETY_INVALIDATE"))
            {
                this.estopSwitch = on;
                if (on)
                {
                    // The emergency stop latches, suspends every Going work and stops the
                    // unattended loop; queued requests are discarded.
                    this.estopLatched = true;
                    this.alarmAcked = false;
                    this.autoRunActive = false;
                    foreach (IrWork w in this.ir.Works)
                    {
                        if (self.phase(w.Id).Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer))
                        {
                            this.estopSuspendedWorks.Add(w.Id);
                        }
                    }
                    foreach (OperatorRequest r in self.liveRequests())
                    {
                        this.estopSuspendedRequests.Add(r.requestIdField);
                    }
                    self.stopAllAuto("ESTOP", "auto feed stopped: emergency stop");
                    self.discardWaiting("ESTOP", "emergency stop");
                    return self.receipt(id, kind, "ACCEPTED", "", "emergency stop on");
                }
                return self.receipt(id, kind, "ACCEPTED", "", "emergency stop switch off; RELEASE clears the latch");
            }
            if (string.Equals(kind, "CANCEL_ROUND"))
            {
                FSharpOption<OperatorRequest> live = self.running();
                if (live == null)
                {
                    if (this.estopSuspendedWorks.Count > 0)
                    {
                        foreach (string w in this.estopSuspendedWorks)
                        {
                            this.pendingWorkAborts[w] = "CANCELLED";
                        }
                        return self.receipt(id, kind, "ACCEPTED", "", "the interrupted execution is cancelled");
                    }
                    return self.receipt(id, kind, "ACCEPTED", "NOT_RUNNING", "no round is running");
                }
                OperatorRequest request = live.Value;
                this.pendingAborts.Add(new Tuple<string, string, string>(request.requestIdField, "CANCELLED", "cancelled by the operator"));
                foreach (string w in this.estopSuspendedWorks)
                {
                    this.pendingWorkAborts[w] = "CANCELLED";
                }
                this.estopSuspendedRequests.Remove(request.requestIdField);
                self.stopAuto(request.apiField.ApiId, "CANCELLED", "auto feed stopped: round cancelled");
                return self.receipt(id, kind, "ACCEPTED", "", request.apiField.Name + " (" + request.requestIdField + ") is cancelled");
            }
            if (string.Equals(kind, "HOLD_PERMIT"))
            {
                if (this.holdPermit)
                {
                    return self.receipt(id, kind, "ACCEPTED", "ALREADY_HELD", "the model hold is already set");
                }
                this.holdPermit = true;
                return self.receipt(id, kind, "ACCEPTED", "", "model hold set: no work starts or advances");
            }
            if (string.Equals(kind, "RELEASE"))
            {
                if (this.estopSwitch)
                {
                    return self.receipt(id, kind, "REJECTED", "ESTOP", "the emergency stop switch is still on");
                }
                this.holdPermit = false;
                this.estopLatched = false;
                this.estopSuspendedRequests.Clear();
                return self.receipt(id, kind, "ACCEPTED", "", "released");
            }
            if (string.Equals(kind, "ALARM_ACK"))
            {
                if (this.alarmAcked)
                {
                    return self.receipt(id, kind, "ACCEPTED", "NO_ALARM", "no alarm to acknowledge");
                }
                this.alarmAcked = true;
                return self.receipt(id, kind, "ACCEPTED", "", "alarm acknowledged");
            }
            if (string.Equals(kind, "LATCH_RESUME"))
            {
                FSharpOption<string> workId = self.resolveWorkId(target);
                if (workId == null)
                {
                    return self.receipt(id, kind, "REJECTED", "UNDECLARED", "no work named " + target);
                }
                WorkRuntimeState state = null;
                FSharpOption<WorkRuntimeState> found = MapModule.TryFind<string, WorkRuntimeState>(workId.Value, this.mils.state.works);
                if (found != null)
                {
                    state = found.Value;
                }
                if (state == null || !state.latchResumeRequiredFlag)
                {
                    return self.receipt(id, kind, "REJECTED", "NOT_LATCHED", target + " does not wait for a latch resume");
                }
                if (blockGen != null && blockGen.Value != state.blockGenValue)
                {
                    return self.receipt(id, kind, "REJECTED", "STALE", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("block generation %d is not the current one (%d)")).Invoke(blockGen.Value).Invoke(state.blockGenValue));
                }
                this.pendingLatchResumes[workId.Value] = state.blockGenValue;
                return self.receipt(id, kind, "ACCEPTED", "", target + " resumes at the next scan");
            }
            return self.receipt(id, kind, "REJECTED", "UNKNOWN", "unknown command " + kind);
        }
    }
}
