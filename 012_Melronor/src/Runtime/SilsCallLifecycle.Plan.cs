using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsCallLifecycle
{
    /// <summary>
    /// Turns one scan boundary into the lifecycle plan of that scan: issuing requests are admitted
    /// as Pending (at most maxPendingRequests per device), the settled results close their
    /// entries, the commands (cancels first) mark cancels and acknowledgements, acknowledged
    /// owners are authorised to reset and cancelled runs to abort, and every ready device is
    /// offered its oldest eligible Pending entry whose ownership rules allow it. State changes of
    /// starts, resets and aborts are left to commit.
    /// </summary>
    public static Plan plan(State state, Boundary boundary)
    {
        require(string.Equals(state.runId6, boundary.RunTag), "SILS_LIFECYCLE_RUN", "The boundary belongs to another run");
        long scan = boundary.ScanNumber;
        FSharpRef<FSharpList<Event>> events = new FSharpRef<FSharpList<Event>>(FSharpList<Event>.Empty);
        void add(string kind, string id, string detail) =>
            events.contents = ListModule.Append(events.contents, FSharpList<Event>.Cons(new Event(scan, kind, id, detail), FSharpList<Event>.Empty));
        State with(FSharpMap<string, Entry> entries, FSharpMap<string, string> rejections, FSharpMap<string, Tuple<Command, CommandReceipt>> ledger, long nextRequest) =>
            new State(state.runId6, state.maxPendingRequests, entries, rejections, ledger, nextRequest, state.nextResultSequence, state.lastScan);

        // Admission of the requests that ask to issue.
        foreach (Request request in ListModule.Filter(RequestFlagSelector.Instance, boundary.RequestList))
        {
            string id = callExecId(state.runId6, request);
            if (state.entries.ContainsKey(id) || state.admissionRejections.ContainsKey(id))
            {
                continue;
            }
            int pending = SeqModule.Length(SeqModule.Filter(new PendingDeviceMatcher(request), MapModule.ToSeq(state.entries)));
            if (pending >= state.maxPendingRequests)
            {
                state = with(state.entries, state.admissionRejections.Add(id, "DEVICE_QUEUE_FULL"), state.commandLedger, state.nextRequestSequence);
                add("CALL_REJECTED", id, "Device queue full: " + request.deviceId4);
                continue;
            }
            Entry admitted = new Entry(id, request, Phase.Pending, null, FSharpOption<long>.Some(state.nextRequestSequence), null, null, null, null, null, false, false, false, false);
            state = with(state.entries.Add(id, admitted), state.admissionRejections, state.commandLedger, checked(state.nextRequestSequence + 1L));
            add("CALL_PENDING", id, request.callId);
        }

        // Results close their entries; a bypass may close a request that was never admitted.
        foreach (ResultReceipt result in ListModule.SortBy(ResultMessageSelector.Instance, boundary.ResultList))
        {
            FSharpOption<Entry> found = MapModule.TryFind(result.execId, state.entries);
            Entry entry;
            if (found != null)
            {
                entry = found.Value;
            }
            else
            {
                FSharpOption<Request> request = ListModule.TryFind(FuncConvert.FromFunc((Request r) => string.Equals(callExecId(state.runId6, r), result.execId)), boundary.RequestList);
                if (request == null || !result.kind.Equals(ResultKind.Bypass))
                {
                    add("RESULT_IGNORED", result.execId, "No lifecycle entry for the result");
                    continue;
                }
                entry = new Entry(result.execId, request.Value, Phase.Unissued, null, null, null, null, null, null, null, false, false, false, false);
            }
            if (isTerminal(entry.phase))
            {
                continue;
            }
            Phase phase = result.kind.Equals(ResultKind.Success) ? Phase.Succeeded
                : result.kind.Equals(ResultKind.Failure) ? Phase.Failed
                : result.kind.Equals(ResultKind.Interruption) ? Phase.Interrupted
                : Phase.Bypassed;
            state = finishEntry(scan, phase, result.output, entry, state).Item1;
            add("CALL_" + phaseName(phase).ToUpperInvariant(), result.execId, result.output);
        }

        // Commands: cancels before acknowledgements, each id answered once.
        List<CommandReceipt> receipts = new List<CommandReceipt>();
        foreach (Command command in ListModule.SortBy(CommandCancelFlag.Instance, boundary.CommandList))
        {
            FSharpOption<Tuple<Command, CommandReceipt>> known = MapModule.TryFind(command.commandId, state.commandLedger);
            if (known != null)
            {
                receipts.Add(known.Value.Item2);
                continue;
            }
            FSharpOption<Entry> found = MapModule.TryFind(command.callExecId3, state.entries);
            CommandReceipt answer;
            if (found == null || !string.Equals(command.runId5, state.runId6))
            {
                answer = receipt(scan, command, "REJECTED", FSharpOption<string>.Some("UNKNOWN_CALL"));
            }
            else
            {
                Entry e = found.Value;
                if (command.commandKind.Equals(CommandKind.CancelCall))
                {
                    if (isTerminal(e.phase) || e.cancelRequested)
                    {
                        answer = receipt(scan, command, "REJECTED", FSharpOption<string>.Some("NOT_CANCELLABLE"));
                    }
                    else
                    {
                        Entry marked = new Entry(e.callExecId4, e.request2, e.phase, e.binding3, e.queuedAt, e.issuedScan, e.completedAt, e.abortedAt, e.resetAt, e.errorMessage, e.ackRequested, e.ackConfirmed, true, e.isReset);
                        state = with(state.entries.Add(e.callExecId4, marked), state.admissionRejections, state.commandLedger, state.nextRequestSequence);
                        // A call that never started is closed at once; a running one is
                        // aborted through the kernel and closed by commit.
                        if (marked.binding3 == null)
                        {
                            state = finishEntry(scan, Phase.Cancelled, "CANCEL_BEFORE_START", marked, state).Item1;
                            add("CALL_CANCELLED", e.callExecId4, "Cancelled before start");
                        }
                        answer = receipt(scan, command, "ACCEPTED", null);
                    }
                }
                else if (!isTerminal(e.phase) || e.ackRequested || (command.targetExecId != null && e.binding3 != null && command.targetExecId.Value != e.binding3.Value.targetExecId))
                {
                    answer = receipt(scan, command, "REJECTED", FSharpOption<string>.Some("NOT_ACKNOWLEDGEABLE"));
                }
                else
                {
                    // An entry that never bound a target has nothing to release.
                    bool confirmed = e.binding3 == null || !e.isReset;
                    Entry acked = new Entry(e.callExecId4, e.request2, e.phase, e.binding3, e.queuedAt, e.issuedScan, e.completedAt, e.abortedAt, e.resetAt, e.errorMessage, true, confirmed || e.ackConfirmed, e.cancelRequested, e.isReset);
                    state = with(state.entries.Add(e.callExecId4, acked), state.admissionRejections, state.commandLedger, state.nextRequestSequence);
                    add("CALL_ACK_REQUESTED", e.callExecId4, command.commandId);
                    answer = receipt(scan, command, "ACCEPTED", null);
                }
            }
            state = with(state.entries, state.admissionRejections, state.commandLedger.Add(command.commandId, Tuple.Create(command, answer)), state.nextRequestSequence);
            receipts.Add(answer);
        }

        FSharpList<Entry> all = ListModule.Map(EntryValueSelector.Instance, MapModule.ToList(state.entries));
        // Acknowledged owners still holding their device are released once the device allows it.
        List<Binding> resets = new List<Binding>();
        List<Binding> aborts = new List<Binding>();
        foreach (Entry e in all)
        {
            if (e.binding3 == null || !e.isReset)
            {
                continue;
            }
            FSharpOption<DeviceObservation> device = MapModule.TryFind(e.request2.deviceId4, boundary.DeviceMap);
            if (e.ackRequested && !e.ackConfirmed && isTerminal(e.phase) && device != null && device.Value.standaloneAckClearAllowed && device.Value.releaseOnAck)
            {
                resets.Add(e.binding3.Value);
            }
            else if (e.cancelRequested && e.phase.Equals(Phase.Running))
            {
                aborts.Add(e.binding3.Value);
            }
        }

        // Starts: one per ready device, the oldest eligible Pending entry.
        List<Entry> starts = new List<Entry>();
        FSharpMap<string, string> handoffs = MapModule.Empty<string, string>();
        FSharpList<Entry> byAge = ListModule.SortBy(EntryTimestampSelector.Instance, all);
        foreach (Tuple<string, DeviceObservation> device in MapModule.ToList(boundary.DeviceMap))
        {
            FSharpList<Entry> owners = ListModule.Filter(new DeviceEntryFilter(device.Item1), all);
            FSharpOption<Entry> candidate = ListModule.TryFind(new DeviceEntryFilter2(boundary, owners, device.Item1, device.Item2), byAge);
            if (candidate == null)
            {
                continue;
            }
            Entry e = candidate.Value;
            Entry issued = new Entry(e.callExecId4, e.request2, e.phase, e.binding3, e.queuedAt, FSharpOption<long>.Some(scan), e.completedAt, e.abortedAt, e.resetAt, e.errorMessage, e.ackRequested, e.ackConfirmed, e.cancelRequested, e.isReset);
            state = with(state.entries.Add(e.callExecId4, issued), state.admissionRejections, state.commandLedger, state.nextRequestSequence);
            starts.Add(issued);
            if (owners.TailOrNull != null)
            {
                handoffs = handoffs.Add(e.callExecId4, owners.Head.callExecId4);
            }
            add("CALL_ISSUED", e.callExecId4, device.Item1);
        }
        // Eligible requests left waiting this scan.
        FSharpSet<string> startedIds = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((Entry e) => e.callExecId4), SeqModule.ToList(starts)));
        FSharpSet<string> suppressed = SetModule.Filter(FuncConvert.FromFunc((string id) => !startedIds.Contains(id) && state.entries.ContainsKey(id) && state.entries[id].phase.Equals(Phase.Pending)), boundary.EligibleSet);
        FSharpList<Binding> resetList = SeqModule.ToList(resets);
        FSharpList<Binding> abortList = SeqModule.ToList(aborts);
        return new Plan(state, scan, boundary.DeviceMap, SeqModule.ToList(starts), suppressed,
            new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((Binding b) => b.callExecId2), resetList)),
            new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((Binding b) => b.callExecId2), abortList)),
            resetList, abortList, handoffs, SeqModule.ToList(receipts), events.contents);
    }
}
