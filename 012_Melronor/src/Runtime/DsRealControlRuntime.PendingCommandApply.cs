/*
 * Turns queued HMI text commands into writes on engine slots, explains in the log why a manual jog
 * request was not granted, and drives bound hardware outputs to their safe values at shutdown.
 * applyPendingCommandsUnlocked first resets the slots it pulsed on the previous call, then drains
 * pendingHmiCommands, writing slots directly or through PulseMomentaryBoolSlot. Each accepted
 * JOG_ON adds its work id to pendingJogAuditWorkIds. auditPendingJogsAfterScan reads those works'
 * request and grant slots, logs one reason per ungranted request and empties the list.
 * writeSafeOutputsOnShutdownUnlocked writes every output's safe scalar through the client, can
 * read the registers back, and reports how far the cutoff was confirmed.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Rt;
using static Melronor.Runtime.XgtFieldbus;
using static Melronor.Runtime.ProductionManagement;

namespace Melronor.Runtime
{
    public static partial class DsRealControlRuntime
    {
        public partial class RealControlSession : IDisposable
        {
            /// <summary>
            /// Logs only for works whose jog request slot reads true while the grant slot reads
            /// false, so granted or withdrawn requests produce no message. Reasons are checked in a
            /// fixed order (active peer, zone mutex membership, failed interlock clause, then a
            /// generic PLC denial), and only the first match is logged for each work.
            /// </summary>
            internal void auditPendingJogsAfterScan()
            {
                var session = this;
                // Returning early skips resolving the comm-ok slot when no JOG_ON was accepted
                // since the last audit.
                if (pendingJogAuditWorkIds.Count <= 0) return;
                // The comm-ok slot is resolved once for all works; if the HMI plan symbol has no
                // bool slot, the result is null and commOk is later reported as true.
                var commOkOpt = session.tryBoolSlot(compiled.ioPlan.HmiPlan.CommOkSymbol);
                foreach (var wid in pendingJogAuditWorkIds)
                {
                    // Work ids are matched ordinally against compiled.works; an id with no match
                    // is skipped but still removed by the Clear at the end.
                    var wtOpt = Microsoft.FSharp.Collections.ArrayModule.TryFind(FuncConvert.FromFunc<WorkWatchSlots, bool>(w => string.Equals(w.WorkIdStore, wid, StringComparison.Ordinal)), compiled.works);
                    if (wtOpt == null) continue;
                    var wt = wtOpt;
                    var wo = wt.Value;
                    var fwvOpt = wo.JogReqSlotOptStore;
                    var ijogOpt = wo.JogGrantSlotOptStore;
                    // A missing request or grant slot reads as false, so a work without a request
                    // slot never reaches the logging branch.
                    var fwv = fwvOpt != null && engine.ReadBoolSlot(fwvOpt.Value);
                    var ijog = ijogOpt != null && engine.ReadBoolSlot(ijogOpt.Value);
                    if (fwv && !ijog)
                    {
                        var jbOpt = Microsoft.FSharp.Collections.ListModule.TryFind(
                            FuncConvert.FromFunc<HmiJogTagBinding, bool>(j => string.Equals(j.WorkId, wo.WorkIdStore, StringComparison.Ordinal)),
                            compiled.ioPlan.HmiPlan.JogBindings);
                        // When the work has no jog binding, the peer list is empty and peerActive
                        // stays false.
                        var peerWorks = jbOpt == null ? FSharpList<string>.Empty : jbOpt.Value.PeerWorkIds;
                        // A peer blocks when its own request is on and its grant is off. For
                        // example, if peers A and B both receive JOG_ON in one pass and neither is
                        // granted, each is logged as blocked by the other.
                        var peerActive = Microsoft.FSharp.Collections.ListModule.Exists(FuncConvert.FromFunc<string, bool>(pid =>
                        {
                            var pwtOpt = Microsoft.FSharp.Collections.ArrayModule.TryFind(FuncConvert.FromFunc<WorkWatchSlots, bool>(w => string.Equals(w.WorkIdStore, pid, StringComparison.Ordinal)), compiled.works);
                            if (pwtOpt == null) return false;
                            var pwt = pwtOpt.Value;
                            var pjv = pwt.JogReqSlotOptStore != null && engine.ReadBoolSlot(pwt.JogReqSlotOptStore.Value);
                            var pij = pwt.JogGrantSlotOptStore != null && engine.ReadBoolSlot(pwt.JogGrantSlotOptStore.Value);
                            return pjv && !pij;
                        }), peerWorks);
                        // Takes the first zone mutex whose Members list the work id under ordinal
                        // comparison; its name and capacity go into the log line.
                        var zoneMutexOpt = compiled.ir.ZoneMutexes
                            .FirstOrDefault(z => z.Members.Contains(wo.WorkIdStore, StringComparer.Ordinal));
                        // Each tuple holds an interlock slot index, a reason code and an optional
                        // detail; the first clause whose slot reads false is reported.
                        var interlockOpt = Microsoft.FSharp.Collections.ArrayModule.TryFind(
                            FuncConvert.FromFunc<Tuple<int, string, FSharpOption<string>>, bool>(il => !engine.ReadBoolSlot(il.Item1)),
                            wo.InterlockClauseSlotsStore);
                        if (peerActive)
                        {
                            session.addLog(string.Format("Manual JOG_ON '{0}' blocked by <|> mutual-exclusion peer interlock.", wo.QualifiedIdStore));
                            continue;
                        }
                        if (zoneMutexOpt != null)
                        {
                            var z = zoneMutexOpt;
                            var dbg = this;
                            var fmt = "Manual JOG_ON '{0}' blocked by zone_mutex '{1}' capacity ({2}).";
                            dbg.addLog(string.Format(fmt, wo.QualifiedIdStore, z.Name, z.Capacity));
                            continue;
                        }
                        if ((object)interlockOpt != null)
                        {
                            var il = interlockOpt.Value;
                            var reasonCode = il.Item2;
                            var reasonDetail = il.Item3;
                            // The detail is appended after an em dash only when it is not blank.
                            // With reason "R1" and detail "d", the message ends "(R1) — d.", and
                            // with a blank detail it ends "(R1).".
                            var detailNote = reasonDetail != null && !string.IsNullOrWhiteSpace(reasonDetail.Value)
                                ? " — " + reasonDetail.Value
                                : "";
                            var dblk = this;
                            var fmt = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(
                                new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string>(
                                    "Manual JOG_ON '%s' blocked by safety interlock (%s)%s."));
                            dblk.addLog(Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast(
                                fmt, wo.QualifiedIdStore, reasonCode, detailNote));
                            continue;
                        }
                        // Without a comm-ok slot the log shows commOk=true; without a sys-state
                        // slot it shows sysState=-1.
                        var commOk = commOkOpt == null || engine.ReadBoolSlot(commOkOpt.Value);
                        var sysStateOpt = hmiSysStateSlotOpt;
                        var sysStateVal = sysStateOpt != null ? engine.ReadIntSlot(sysStateOpt.Value) : -1;
                        var d = this;
                        var fmt2 = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(
                            new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<bool, string>>>, Microsoft.FSharp.Core.Unit, string, string>(
                                "Manual JOG_ON '%s' denied by PLC HMI_JOG_GRANT (sysState=%d, commOk=%b)."));
                        d.addLog(Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast(fmt2, wo.QualifiedIdStore, sysStateVal, commOk));
                    }
                }
                // Clearing after the loop means each JOG_ON is audited once, even if its request
                // is still pending.
                pendingJogAuditWorkIds.Clear();
            }

            /// <summary>
            /// Runs in a fixed order: it first resets the momentary slots recorded on the previous
            /// call, then handles new commands. A slot set here therefore stays high until the next
            /// call resets it.
            /// </summary>
            internal void applyPendingCommandsUnlocked()
            {
                var s = this;
                // clear momentary
                foreach (var idx in momentaryClearSlots)
                    engine.WriteBoolSlot(idx, false);
                // The lists are emptied after the reset writes so that each recorded slot is reset
                // exactly once.
                momentaryClearSlots.Clear();
                foreach (var idx in momentaryClearIntSlots)
                    engine.WriteIntSlot(idx, 0);
                momentaryClearIntSlots.Clear();

                string cmd;
                // Drains the concurrent queue until it is empty, so commands enqueued while this
                // loop runs may be handled in the same call.
                while (pendingHmiCommands.TryDequeue(out cmd))
                {
                    // Keywords are matched after trimming and upper-casing, so " auto " selects
                    // AUTO. Prefixed commands are tested on the trimmed text with
                    // OrdinalIgnoreCase instead.
                    var c = cmd.Trim();
                    switch (c.ToUpperInvariant())
                    {
                        case "AUTO":
                            // AUTO, STOP, HOMING and ESTOP clear every jog before acting; MANUAL
                            // and the other mode buttons leave jogs as they are.
                            s.clearAllJogs();
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.ModeAutoPbSymbol);
                            break;
                        case "MANUAL":
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.ModeManualPbSymbol);
                            break;
                        case "START" or "RESUME":
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.StartPbSymbol);
                            break;
                        case "STOP":
                            s.clearAllJogs();
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.StopPbSymbol);
                            break;
                        case "HOLD" or "PAUSE":
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.HoldPbSymbol);
                            break;
                        case "STEP":
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.StepPbSymbol);
                            break;
                        case "SINGLE_CYCLE":
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.SingleCyclePbSymbol);
                            break;
                        case "HOMING" or "ORIGIN":
                            s.clearAllJogs();
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.HomingPbSymbol);
                            break;
                        case "ALARM_RESET" or "RESET":
                            alarmResetPulsePending = true;
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.AlarmResetPbSymbol);
                            break;
                        case "SNAP_CAPTURE" or "CAPTURE_SNAP":
                            // Captures a manual snap directly instead of writing a slot; null is
                            // passed as the second argument.
                            snapRecorder.CaptureManualSnap(prodTracker, null);
                            break;
                        case "BUZZER_STOP":
                            PulseMomentaryBoolSlot(this, compiled.ioPlan.HmiPlan.BuzzerStopPbSymbol);
                            break;
                        // E-stop is written as a held true value rather than a pulse, so it stays
                        // set until an ESTOP_OFF variant writes false. If the HMI plan symbol has
                        // no bool slot, nothing is written.
                        case "ESTOP_ON" or "ESTOP" or "EMG":
                            s.clearAllJogs();
                            {
                                var idxOpt = s.tryBoolSlot(compiled.ioPlan.HmiPlan.EstopSymbol);
                                if (idxOpt != null)
                                {
                                    var idx = idxOpt.Value;
                                    engine.WriteBoolSlot(idx, true);
                                }
                            }
                            break;
                        case "ESTOP_OFF" or "ESTOP_RELEASE" or "CLEAR_ESTOP" or "EMG_OFF":
                            {
                                var idxOpt = s.tryBoolSlot(compiled.ioPlan.HmiPlan.EstopSymbol);
                                if (idxOpt != null)
                                {
                                    var idx = idxOpt.Value;
                                    engine.WriteBoolSlot(idx, false);
                                }
                            }
                            break;
                        case "JOG_ALL_OFF":
                            s.clearAllJogs();
                            break;
                        // Heartbeats are accepted with no effect, so they do not fall through to
                        // the prefix checks.
                        case "HEARTBEAT" or "HMI_HEARTBEAT":
                            break;
                        default:
                            // Text that matches neither a keyword nor a known prefix is dropped
                            // without a log line.
                            if (c.StartsWith("PARAM:", StringComparison.OrdinalIgnoreCase))
                            {
                                // Skips the six characters of "PARAM:", so "PARAM: x" yields "x".
                                // A parse error drops the command silently.
                                var tail = c.Substring(6).Trim();
                                var pr = s.tryPrepareParamWrite(tail);
                                if (pr.IsError) break;
                                var prepFn = pr.ResultValue;
                                // The prepared write is invoked with null as its unit argument; if
                                // it returns a second slot, that slot is pulsed after the write.
                                var ok = prepFn.Invoke(null);
                                var second = ok.Item2;
                                if (second != null)
                                    PulseMomentaryBoolSlot(this, second.Value);
                            }
                            else if (c.StartsWith("JOG_ON:", StringComparison.OrdinalIgnoreCase))
                            {
                                // Skips the seven characters of "JOG_ON:". If the target is
                                // unknown or the work has no request slot, the command is dropped
                                // and not audited.
                                var target = c.Substring(7).Trim();
                                var wtOpt = s.tryFindWorkByTarget(target);
                                if (wtOpt == null) break;
                                var wtOpt0 = wtOpt;
                                var wo = wtOpt0.Value;
                                var fwdIdx = wo.JogReqSlotOptStore;
                                if (fwdIdx == null) break;
                                var idx = fwdIdx.Value;
                                engine.WriteBoolSlot(idx, true);
                                // The Contains check keeps repeated JOG_ON commands for one work
                                // from being audited twice in a single audit pass.
                                if (!pendingJogAuditWorkIds.Contains(wo.WorkIdStore))
                                    pendingJogAuditWorkIds.Add(wo.WorkIdStore);
                            }
                            else if (c.StartsWith("JOG_OFF:", StringComparison.OrdinalIgnoreCase))
                            {
                                // JOG_OFF lowers the request slot but does not remove the work
                                // from the audit list; the audit then sees the request as false
                                // and logs nothing.
                                var target = c.Substring(8).Trim();
                                var wtOpt = s.tryFindWorkByTarget(target);
                                var fwdIdxOpt = wtOpt != null ? wtOpt.Value.JogReqSlotOptStore : null;
                                if (fwdIdxOpt == null) break;
                                var idx = fwdIdxOpt.Value;
                                engine.WriteBoolSlot(idx, false);
                            }
                            else if (c.StartsWith("PULSE_ENTRY:", StringComparison.OrdinalIgnoreCase))
                            {
                                // The start slot is set true and recorded in momentaryClearSlots,
                                // so the next call writes it back to false.
                                var target = c.Substring(12).Trim();
                                var wtOpt = s.tryFindWorkByTarget(target);
                                var sdIdxOpt = wtOpt != null ? wtOpt.Value.CmdStartSlotOptStore : null;
                                if (sdIdxOpt == null) break;
                                var idx = sdIdxOpt.Value;
                                engine.WriteBoolSlot(idx, true);
                                momentaryClearSlots.Add(idx);
                            }
                            else if (c.StartsWith("LATCH_RESUME:", StringComparison.OrdinalIgnoreCase))
                            {
                                // The arguments after the 13-character prefix are passed on
                                // untrimmed; a parse error drops the command.
                                var args = c.Substring(13);
                                var pr = s.tryParseLatchResumeArgs(args);
                                if (pr.IsError) break;
                                var wt = pr.ResultValue.Item1;
                                var strOpt = pr.ResultValue.Item2;
                                int strVal;
                                // Without an explicit value, the token is the current value of the
                                // latch generation slot, or 0 if the work has none. For example, a
                                // generation slot reading 42 gives a token of 42.
                                if (strOpt == null)
                                {
                                    var swIdxOpt = wt.LatchBlockGenSlotOptStore;
                                    FSharpOption<int> swOpt = null;
                                    if (swIdxOpt != null)
                                    {
                                        var swIdxOpt0 = swIdxOpt;
                                        var swIdx0 = swIdxOpt0.Value;
                                        var swVal0 = engine.ReadIntSlot(swIdx0);
                                        swOpt = FSharpOption<int>.Some(swVal0);
                                    }
                                    strVal = swOpt != null ? swOpt.Value : 0;
                                }
                                else
                                    strVal = strOpt.Value;
                                var peerJogOpt = wt.LatchResumeTokSlotOptStore;
                                if (peerJogOpt == null) break;
                                var pjOpt0 = peerJogOpt;
                                var pjVal = pjOpt0.Value;
                                // The token is written and then recorded in
                                // momentaryClearIntSlots, so the next call resets it to 0.
                                engine.WriteIntSlot(pjVal, strVal);
                                momentaryClearIntSlots.Add(pjVal);
                            }
                            break;
                    }
                }
            }

            /// <summary>
            /// Returns CutoffNotApplicable outside RealControl mode or when no outputs are bound.
            /// Otherwise the result reports how far the safe state was confirmed: write failure,
            /// write acknowledgement only, lost communication on readback, value mismatch, or
            /// confirmed by readback.
            /// </summary>
            internal SafeCutoffConfirmationLevel writeSafeOutputsOnShutdownUnlocked()
            {
                var session = this;
                if (!StartConfig.mode.Equals(RealControlMode.RealControl, LanguagePrimitives.GenericEqualityComparer))
                    return SafeCutoffConfirmationLevel.CutoffNotApplicable;
                if (compiled.outputs.Length == 0)
                    return SafeCutoffConfirmationLevel.CutoffNotApplicable;

                // Build the write spec array from bound hardware outputs.
                var writeSpec = new Tuple<XgtResolvedAddress, XgtScalarValue>[compiled.outputs.Length];
                for (var i = 0; i < writeSpec.Length; i++)
                {
                    var bo = compiled.outputs[i];
                    writeSpec[i] = new Tuple<XgtResolvedAddress, XgtScalarValue>(bo.AddressStore, bo.SafeScalarStore);
                }

                // Write all outputs to safe values.
                var writeResult = client.WriteScalars(writeSpec);
                if (writeResult.IsError)
                {
                    var msg = writeResult.ErrorValue;
                    session.addLog(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(
                        new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>(
                            "[SHUTDOWN] SAFE_CUTOFF_WRITE_FAILED: %s")).Invoke(msg));
                    return SafeCutoffConfirmationLevel.CutoffWriteFailed;
                }

                // Track commanded outputs.
                for (var i = 0; i < compiled.outputs.Length; i++)
                    lastCommandedOutputs[i] = compiled.outputs[i].SafeScalarStore;

                // Attempt register readback to confirm.
                var readbackEnabled = StartConfig.verifySafeCutoffReadback;
                if (!readbackEnabled)
                {
                    // Write succeeded but no readback — treat as comm-OK-only.
                    session.addLog("[SHUTDOWN] SAFE_CUTOFF_WRITE_ACK_ONLY: register readback skipped; safeCutoffVerified=false.");
                    return SafeCutoffConfirmationLevel.CutoffWriteAckOnly;
                }

                // Reads back through outReadSpec; a read error means the register state is
                // unknown, which is reported separately from a value mismatch.
                var readResult = client.ReadScalars(outReadSpec);
                if (readResult.IsError)
                {
                    var msg = readResult.ErrorValue;
                    session.addLog(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(
                        new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>(
                            "[SHUTDOWN] SAFE_CUTOFF_READBACK_COMM_LOSS_UNKNOWN: %s")).Invoke(msg));
                    return SafeCutoffConfirmationLevel.CutoffReadbackCommLossUnknown;
                }

                // Verify readback values match expected safe state.
                var observed = readResult.ResultValue;
                var mismatch = false;
                // The loop does not stop at the first mismatch, and a single log line covers every
                // mismatching register without naming any of them.
                for (var i = 0; i < compiled.outputs.Length; i++)
                {
                    if (!scalarEquals(observed[i], compiled.outputs[i].SafeScalarStore))
                    {
                        mismatch = true;
                    }
                }

                if (!mismatch)
                {
                    return SafeCutoffConfirmationLevel.CutoffRegisterReadbackConfirmed;
                }
                else
                {
                    session.addLog("[SHUTDOWN] SAFE_CUTOFF_READBACK_VALUE_MISMATCH: one or more %Q registers did not match SafeValue.");
                    return SafeCutoffConfirmationLevel.CutoffReadbackValueMismatch;
                }
            }
        }
    }
}
