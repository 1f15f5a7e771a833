/*
 * Adapters that let F# code turn runtime records into JSON objects, written as F# function objects
 * (FSharpFunc subclasses) so they can be passed wherever F# expects a function value. The records
 * covered are journal events, product observations, call lifecycle entries, call failures and
 * command receipts. Each Invoke serializes its fields one by one and hands the (key, node) pairs,
 * in a fixed order, to SilsJson.record. Integer counters, scan indices, exec ids and nanosecond
 * values go out as invariant-culture strings, and absent optional values become JSON null. The
 * pair mappers keep only the value of a (key, value) tuple, and RootMatchFilter keeps only work
 * ids whose root matches a captured binding.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsJson
    {
        internal sealed partial class ControlDecisionJson : FSharpFunc<ControlRuntimeDecision, JsonObject>
        {
            /// <summary>
            /// One shared, stateless instance, reused instead of allocating a new function object
            /// per conversion.
            /// </summary>
            internal static readonly ControlDecisionJson Instance = new ControlDecisionJson();
        }

        internal static class MachineControlInspector
        {
            /// <summary>
            /// Inspects the machine by passing its program source and the fixed argument 10 to
            /// ControlInspection.compile; the resulting JsonObject is returned as is.
            /// </summary>
            internal static JsonObject Invoke(SilsRuntime.Machine target)
            {
                return Melronor.Ir.ControlInspection.compile(target.program.Source, 10);
            }
        }

        [Serializable]
        internal sealed class JournalEventJsonMapper : FSharpFunc<SilsJournalEvent, JsonObject>
        {
            internal JournalEventJsonMapper()
            {
            }

            /// <summary>
            /// Builds a flat record with the keys sequence, stateScan, kind, subjectId, detail,
            /// offsetNs and logicalTimeNs, in that order.
            /// </summary>
            public override JsonObject Invoke(SilsJournalEvent e)
            {
                // The four numeric fields are formatted with the invariant culture and written as
                // JSON strings, so 1234567 becomes "1234567" with no group separators on any
                // machine locale, and a reader never rounds them through a floating-point number;
                // the three text fields pass through unchanged.
                return SilsJson.record(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[] { Tuple.Create<string, JsonNode>("sequence", JsonSerializer.SerializeToNode<string>(e.SequenceNumber.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null)), Tuple.Create<string, JsonNode>("stateScan", JsonSerializer.SerializeToNode<string>(e.StateScanIndex.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null)), Tuple.Create<string, JsonNode>("kind", JsonSerializer.SerializeToNode<string>(e.KindName, (JsonSerializerOptions)null)), Tuple.Create<string, JsonNode>("subjectId", JsonSerializer.SerializeToNode<string>(e.SubjectIdentifier, (JsonSerializerOptions)null)), Tuple.Create<string, JsonNode>("detail", JsonSerializer.SerializeToNode<string>(e.DetailText, (JsonSerializerOptions)null)), Tuple.Create<string, JsonNode>("offsetNs", JsonSerializer.SerializeToNode<string>(e.OffsetNanoseconds.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null)), Tuple.Create<string, JsonNode>("logicalTimeNs", JsonSerializer.SerializeToNode<string>(e.LogicalTimeNanoseconds.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null)) }));
            }

            /// <summary>
            /// Stateless, so one instance serves all calls.
            /// </summary>
            internal static readonly JournalEventJsonMapper Instance = new JournalEventJsonMapper();
        }

        [Serializable]
        internal sealed class ProductJsonMapper : FSharpFunc<SilsProductObservation, JsonObject>
        {
            internal ProductJsonMapper()
            {
            }

            /// <summary>
            /// Mixes fields from the observation's binding (ids, product type, root id, terminal
            /// work id) with live observation values (conveyor, motion, release and handoff flags)
            /// into one record.
            /// </summary>
            public override JsonObject Invoke(SilsProductObservation p)
            {
                Melronor.Ir.SilsProductBinding binding = p.binding;
                JsonNode bindingIdNode = JsonSerializer.SerializeToNode<string>(binding.Id, (JsonSerializerOptions)null);
                JsonNode instanceIdNode = JsonSerializer.SerializeToNode<string>(binding.InstanceId, (JsonSerializerOptions)null);
                JsonNode physicalProductIdNode = JsonSerializer.SerializeToNode<string>(binding.PhysicalProductId, (JsonSerializerOptions)null);
                JsonNode productTypeNode = JsonSerializer.SerializeToNode<string>(binding.ProductType, (JsonSerializerOptions)null);
                // rootId and terminalExecId are written as JSON numbers, unlike the scan and
                // sequence values elsewhere in this file, which are written as strings.
                JsonNode rootIdNode = JsonSerializer.SerializeToNode<int>(binding.RootId, (JsonSerializerOptions)null);
                // An F# list is enumerable, so it is written as a JSON array of work id strings.
                var hostWorkIdsNode = JsonSerializer.SerializeToNode<Microsoft.FSharp.Collections.FSharpList<string>>(p.logicalHostWorkIds, (JsonSerializerOptions)null);
                JsonNode terminalWorkIdNode = JsonSerializer.SerializeToNode<string>(binding.TerminalWorkId, (JsonSerializerOptions)null);
                // An absent conveyor is the F# None value, which is a null reference, so this node
                // comes out as null.
                var conveyorIdNode = JsonSerializer.SerializeToNode<Microsoft.FSharp.Core.FSharpOption<string>>(p.conveyorId, (JsonSerializerOptions)null);
                // Position and velocity are written as JSON numbers; with the default serializer
                // options a NaN or infinite double makes SerializeToNode throw, so both must be
                // finite here.
                JsonNode positionNode = JsonSerializer.SerializeToNode<double>(p.position, (JsonSerializerOptions)null);
                JsonNode velocityNode = JsonSerializer.SerializeToNode<double>(p.velocity, (JsonSerializerOptions)null);
                JsonNode releasedNode = JsonSerializer.SerializeToNode<bool>(p.physicalReleased, (JsonSerializerOptions)null);
                JsonNode terminalCompletedNode = JsonSerializer.SerializeToNode<bool>(p.logicalTerminalCompleted, (JsonSerializerOptions)null);
                JsonNode terminalExecIdNode = JsonSerializer.SerializeToNode<int>(p.terminalExecId, (JsonSerializerOptions)null);
                JsonNode handoffNode = JsonSerializer.SerializeToNode<bool>(p.handoffConfirmed, (JsonSerializerOptions)null);
                // The confirmation scan is handled by hand below: Some 42 becomes the string "42",
                // and None becomes null.
                Microsoft.FSharp.Core.FSharpOption<long> confirmedScan = p.confirmedAtScan;
                // Keys are renamed on the way out: position becomes positionM, velocity becomes
                // velocityMps, and confirmedAtScan becomes confirmationStateScan.
                // confirmedTerminalExecId is serialized as an option directly rather than being
                // converted to a string first.
                return SilsJson.record(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[] { Tuple.Create<string, JsonNode>("bindingId", bindingIdNode), Tuple.Create<string, JsonNode>("instanceId", instanceIdNode), Tuple.Create<string, JsonNode>("physicalProductId", physicalProductIdNode), Tuple.Create<string, JsonNode>("productType", productTypeNode), Tuple.Create<string, JsonNode>("rootId", rootIdNode), Tuple.Create<string, JsonNode>("logicalHostWorkIds", hostWorkIdsNode), Tuple.Create<string, JsonNode>("terminalWorkId", terminalWorkIdNode), Tuple.Create<string, JsonNode>("conveyorId", conveyorIdNode), Tuple.Create<string, JsonNode>("positionM", positionNode), Tuple.Create<string, JsonNode>("velocityMps", velocityNode), Tuple.Create<string, JsonNode>("physicalReleased", releasedNode), Tuple.Create<string, JsonNode>("logicalTerminalCompleted", terminalCompletedNode), Tuple.Create<string, JsonNode>("terminalExecId", terminalExecIdNode), Tuple.Create<string, JsonNode>("handoffConfirmed", handoffNode), Tuple.Create<string, JsonNode>("confirmationStateScan", confirmedScan == null ? null : JsonSerializer.SerializeToNode<string>(confirmedScan.Value.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null)), Tuple.Create<string, JsonNode>("confirmationTerminalExecId", JsonSerializer.SerializeToNode<Microsoft.FSharp.Core.FSharpOption<int>>(p.confirmedTerminalExecId, (JsonSerializerOptions)null)) }));
            }

            /// <summary>
            /// Stateless, so one instance serves all calls.
            /// </summary>
            internal static readonly ProductJsonMapper Instance = new ProductJsonMapper();
        }

        [Serializable]
        internal sealed class EntryPairMapper : FSharpFunc<Tuple<string, SilsCallLifecycle.Entry>, SilsCallLifecycle.Entry>
        {
            internal EntryPairMapper()
            {
            }

            /// <summary>
            /// Drops the key of a keyed pair and returns only the call entry, so a keyed collection
            /// can be reduced to its entries before they are converted.
            /// </summary>
            public override SilsCallLifecycle.Entry Invoke(Tuple<string, SilsCallLifecycle.Entry> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly EntryPairMapper Instance = new EntryPairMapper();
        }

        [Serializable]
        internal sealed class CallEntryToJson : FSharpFunc<SilsCallLifecycle.Entry, JsonObject>
        {
            internal CallEntryToJson()
            {
            }

            /// <summary>
            /// Flattens a call entry and its request into one record; the request supplies callId,
            /// callerWorkId, callerExecId, targetWorkId, deviceId and deviceEpoch.
            /// </summary>
            public override JsonObject Invoke(SilsCallLifecycle.Entry e)
            {
                JsonNode callExecIdNode = JsonSerializer.SerializeToNode<string>(e.callExecId4, (JsonSerializerOptions)null);
                JsonNode callIdNode = JsonSerializer.SerializeToNode<string>(e.request2.callId, (JsonSerializerOptions)null);
                JsonNode callerWorkIdNode = JsonSerializer.SerializeToNode<string>(e.request2.callerWorkId, (JsonSerializerOptions)null);
                // callerExecId and deviceEpoch are turned into invariant-culture text first, so
                // both appear in the JSON as strings rather than numbers.
                string callerExecIdText = e.request2.callerExecId.ToString(CultureInfo.InvariantCulture);
                JsonNode callerExecIdNode = JsonSerializer.SerializeToNode<string>(callerExecIdText, (JsonSerializerOptions)null);
                JsonNode targetWorkIdNode = JsonSerializer.SerializeToNode<string>(e.request2.targetWorkId, (JsonSerializerOptions)null);
                JsonNode deviceIdNode = JsonSerializer.SerializeToNode<string>(e.request2.deviceId4, (JsonSerializerOptions)null);
                string deviceEpochText = e.request2.deviceEpoch.ToString(CultureInfo.InvariantCulture);
                JsonNode deviceEpochNode = JsonSerializer.SerializeToNode<string>(deviceEpochText, (JsonSerializerOptions)null);
                // The phase is written by its name from SilsCallLifecycle.phaseName, not as an
                // enum or case value.
                JsonNode phaseNode = JsonSerializer.SerializeToNode<string>(SilsCallLifecycle.phaseName(e.phase), (JsonSerializerOptions)null);
                Microsoft.FSharp.Core.FSharpOption<SilsCallLifecycle.Binding> targetBinding = e.binding3;
                // Each optional field below follows the same two steps: the option is mapped to an
                // option of a JSON node, and that is then unwrapped to the node or null.
                FSharpOption<JsonNode> targetExecIdOption;
                // With no binding the key targetExecId is still emitted, with a null value; a
                // binding whose targetExecId is 7 gives "7".
                if ((object)targetBinding == null)
                    targetExecIdOption = (FSharpOption<JsonNode>)null;
                else
                    targetExecIdOption = FSharpOption<JsonNode>.Some(JsonSerializer.SerializeToNode<string>(targetBinding.Value.targetExecId.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null));
                FSharpOption<JsonNode> targetExecIdResult = targetExecIdOption;
                JsonNode targetExecIdNode = (object)targetExecIdResult == null ? (JsonNode)null : targetExecIdResult.Value;
                // The resetAt value is the one emitted under the key resultSequence.
                var resetScan = e.resetAt;
                FSharpOption<JsonNode> resultSequenceOption;
                if ((object)resetScan == null)
                    resultSequenceOption = (FSharpOption<JsonNode>)null;
                else
                    resultSequenceOption = FSharpOption<JsonNode>.Some(JsonSerializer.SerializeToNode<string>(resetScan.Value.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null));
                FSharpOption<JsonNode> resultSequenceResult = resultSequenceOption;
                JsonNode resultSequenceNode = (object)resultSequenceResult == null ? (JsonNode)null : resultSequenceResult.Value;
                // The flags are emitted under different key names: ackRequested as ackReceived,
                // ackConfirmed as ackClosed, and isReset as ownerHeld; cancelRequested keeps its
                // name.
                JsonNode ackReceivedNode = JsonSerializer.SerializeToNode<bool>(e.ackRequested, (JsonSerializerOptions)null);
                JsonNode ackClosedNode = JsonSerializer.SerializeToNode<bool>(e.ackConfirmed, (JsonSerializerOptions)null);
                JsonNode cancelRequestedNode = JsonSerializer.SerializeToNode<bool>(e.cancelRequested, (JsonSerializerOptions)null);
                JsonNode ownerHeldNode = JsonSerializer.SerializeToNode<bool>(e.isReset, (JsonSerializerOptions)null);
                // issuedScan keeps its name; like the other scan values it is written as a string,
                // or as null when absent.
                var issuedScan = e.issuedScan;
                FSharpOption<JsonNode> issuedScanOption;
                if ((object)issuedScan == null)
                    issuedScanOption = (FSharpOption<JsonNode>)null;
                else
                    issuedScanOption = FSharpOption<JsonNode>.Some(JsonSerializer.SerializeToNode<string>(issuedScan.Value.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null));
                FSharpOption<JsonNode> issuedScanResult = issuedScanOption;
                JsonNode issuedScanNode = (object)issuedScanResult == null ? (JsonNode)null : issuedScanResult.Value;
                // The completedAt value is the one emitted under the key startedScan.
                var completedScan = e.completedAt;
                FSharpOption<JsonNode> startedScanOption;
                if ((object)completedScan == null)
                    startedScanOption = (FSharpOption<JsonNode>)null;
                else
                    startedScanOption = FSharpOption<JsonNode>.Some(JsonSerializer.SerializeToNode<string>(completedScan.Value.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null));
                FSharpOption<JsonNode> startedScanResult = startedScanOption;
                JsonNode startedScanNode = (object)startedScanResult == null ? (JsonNode)null : startedScanResult.Value;
                // The abortedAt value is the one emitted under the key terminalScan.
                var abortedScan = e.abortedAt;
                FSharpOption<JsonNode> terminalScanOption;
                if ((object)abortedScan == null)
                    terminalScanOption = (FSharpOption<JsonNode>)null;
                else
                    terminalScanOption = FSharpOption<JsonNode>.Some(JsonSerializer.SerializeToNode<string>(abortedScan.Value.ToString(CultureInfo.InvariantCulture), (JsonSerializerOptions)null));
                FSharpOption<JsonNode> terminalScanResult = terminalScanOption;
                JsonNode terminalScanNode = (object)terminalScanResult == null ? (JsonNode)null : terminalScanResult.Value;
                // Keys appear in this order, and all 17 are always present, whether or not their
                // value is null.
                return SilsJson.record(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[] { Tuple.Create<string, JsonNode>("callExecId", callExecIdNode), Tuple.Create<string, JsonNode>("callId", callIdNode), Tuple.Create<string, JsonNode>("callerWorkId", callerWorkIdNode), Tuple.Create<string, JsonNode>("callerExecId", callerExecIdNode), Tuple.Create<string, JsonNode>("targetWorkId", targetWorkIdNode), Tuple.Create<string, JsonNode>("deviceId", deviceIdNode), Tuple.Create<string, JsonNode>("deviceEpoch", deviceEpochNode), Tuple.Create<string, JsonNode>("phase", phaseNode), Tuple.Create<string, JsonNode>("targetExecId", targetExecIdNode), Tuple.Create<string, JsonNode>("resultSequence", resultSequenceNode), Tuple.Create<string, JsonNode>("ackReceived", ackReceivedNode), Tuple.Create<string, JsonNode>("ackClosed", ackClosedNode), Tuple.Create<string, JsonNode>("cancelRequested", cancelRequestedNode), Tuple.Create<string, JsonNode>("ownerHeld", ownerHeldNode), Tuple.Create<string, JsonNode>("issuedScan", issuedScanNode), Tuple.Create<string, JsonNode>("startedScan", startedScanNode), Tuple.Create<string, JsonNode>("terminalScan", terminalScanNode) }));
            }

            /// <summary>
            /// Stateless, so one instance serves all calls.
            /// </summary>
            internal static readonly CallEntryToJson Instance = new CallEntryToJson();
        }

        [Serializable]
        internal sealed class CallFailureToJson : FSharpFunc<Tuple<string, string>, JsonObject>
        {
            internal CallFailureToJson()
            {
            }

            /// <summary>
            /// Reads the pair as (callExecId, code) in that order and emits a two-key record;
            /// swapping the tuple items would swap the values under the two keys.
            /// </summary>
            public override JsonObject Invoke(Tuple<string, string> tupledArg)
            {
                string callExecId = tupledArg.Item1;
                string code = tupledArg.Item2;
                return SilsJson.record(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[] { Tuple.Create<string, JsonNode>("callExecId", JsonSerializer.SerializeToNode<string>(callExecId, (JsonSerializerOptions)null)), Tuple.Create<string, JsonNode>("code", JsonSerializer.SerializeToNode<string>(code, (JsonSerializerOptions)null)) }));
            }

            /// <summary>
            /// Stateless, so one instance serves all calls.
            /// </summary>
            internal static readonly CallFailureToJson Instance = new CallFailureToJson();
        }

        [Serializable]
        internal sealed class CommandReceiptJsonMapper : FSharpFunc<SilsCallLifecycle.CommandReceipt, JsonObject>
        {
            internal CommandReceiptJsonMapper()
            {
            }

            public override JsonObject Invoke(SilsCallLifecycle.CommandReceipt r)
            {
                // Delegates entirely to SilsJson.callCommandReceipt, so the receipt layout is
                // defined there; this class only wraps it as an F# function value.
                return SilsJson.callCommandReceipt(r);
            }

            /// <summary>
            /// Stateless, so one instance serves all calls.
            /// </summary>
            internal static readonly CommandReceiptJsonMapper Instance = new CommandReceiptJsonMapper();
        }

        [Serializable]
        internal sealed class ProductionItemPairMapper : FSharpFunc<Tuple<string, SilsProductionItem>, SilsProductionItem>
        {
            internal ProductionItemPairMapper()
            {
            }

            /// <summary>
            /// Returns the production item and drops its key, in the same way as EntryPairMapper.
            /// </summary>
            public override SilsProductionItem Invoke(Tuple<string, SilsProductionItem> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly ProductionItemPairMapper Instance = new ProductionItemPairMapper();
        }

        [Serializable]
        internal sealed class RootMatchFilter : FSharpFunc<Tuple<string, WorkRuntimeState>, FSharpOption<string>>
        {
            /// <summary>
            /// The production binding whose RootId every (work id, state) pair is tested against;
            /// it is set once in the constructor.
            /// </summary>
            public Melronor.Ir.SilsProductionBinding Binding;

            internal RootMatchFilter(Melronor.Ir.SilsProductionBinding b)
            {
                this.Binding = b;
            }

            /// <summary>
            /// Serves as a choose-style filter: it returns Some workId when the pair matches and
            /// None otherwise. With Binding.RootId 3, ("W1", state with root 3) gives Some "W1",
            /// while a state with root 5 gives None.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, WorkRuntimeState> tupledArg)
            {
                string workId = tupledArg.Item1;
                WorkRuntimeState state = tupledArg.Item2;
                // The comparison uses only the state's token root id; the work id itself plays no
                // part in whether the pair matches.
                if (state.tokenRootIdValue != Binding.RootId)
                    return (FSharpOption<string>)null;
                return FSharpOption<string>.Some(workId);
            }
        }

        [Serializable]
        internal sealed partial class ProductionItemJsonMapper : FSharpFunc<SilsProductionItem, JsonObject>
        {
            /// <summary>
            /// The frame given at construction; each mapper instance is bound to the single frame
            /// it was built with.
            /// </summary>
            public SilsFrame frame;

            internal ProductionItemJsonMapper(SilsFrame frame)
            {
                this.frame = frame;
            }
        }
    }
}
