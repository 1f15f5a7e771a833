/*
 * Turns a SILS machine's runtime state into JSON objects, using F# function objects so that
 * FSharp.Core list and map functions can call them directly. Every record comes from a list of key
 * and node pairs passed to `record`, and arrays come from `array`. WorkRuntimeStateJson does most
 * of the work: for one work it picks, filters and looks up output channels from the machine's
 * program and the current frame. Function objects that hold no state share one static Instance.
 * Objects that capture a frame or a work id are built fresh for each use.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsJson
{
    internal sealed partial class WorkStateEntryJson : FSharpFunc<Tuple<string, WorkRuntimeState>, JsonObject>
    {
        /// <summary>
        /// Holds no state, so one shared instance can be passed to list functions.
        /// </summary>
        internal static readonly WorkStateEntryJson Instance = new WorkStateEntryJson();

        /// <summary>
        /// Writes execId as an invariant-culture string, so its text never depends on the thread's
        /// culture. Phase is chosen by union tag: 1 gives "Going", 2 gives "Finish", and any other
        /// tag, 0 included, gives "Ready".
        /// </summary>
        public override JsonObject Invoke(Tuple<string, WorkRuntimeState> entry)
        {
            string id = entry.Item1;
            WorkRuntimeState state = entry.Item2;
            return record(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("workId", JsonSerializer.SerializeToNode(id)),
                new Tuple<string, JsonNode>("execId", JsonSerializer.SerializeToNode(state.execIdValue.ToString(CultureInfo.InvariantCulture))),
                new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode(state.phaseValue.Tag switch
                {
                    1 => "Going",
                    2 => "Finish",
                    _ => "Ready",
                })),
                new Tuple<string, JsonNode>("elapsedMs", JsonSerializer.SerializeToNode(state.elapsedMsValue)),
            }));
        }
    }

    /// <summary>
    /// Detailed form of a call receipt, under the key "callId" with both exec ids as
    /// invariant-culture strings. CallReceiptSummaryJson writes the same receipt under "id" with
    /// the exec ids as numbers.
    /// </summary>
    internal sealed class CallReceiptDetailJson : FSharpFunc<Tuple<string, SilsCallReceipt>, JsonObject>
    {
        internal static readonly CallReceiptDetailJson Instance = new CallReceiptDetailJson();

        public override JsonObject Invoke(Tuple<string, SilsCallReceipt> entry)
        {
            // Only the receipt is read; the tuple's string key plays no part in the output.
            SilsCallReceipt call = entry.Item2;
            return record(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("callId", JsonSerializer.SerializeToNode(call.callId)),
                new Tuple<string, JsonNode>("callerWorkId", JsonSerializer.SerializeToNode(call.callerWorkId)),
                new Tuple<string, JsonNode>("targetWorkId", JsonSerializer.SerializeToNode(call.targetWorkId)),
                new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode(RtCallPhase.canonicalizeOr("Unissued", call.phase))),
                new Tuple<string, JsonNode>("callerExecId", JsonSerializer.SerializeToNode(call.callerExecId.ToString(CultureInfo.InvariantCulture))),
                new Tuple<string, JsonNode>("targetExecId", JsonSerializer.SerializeToNode(call.targetExecId.ToString(CultureInfo.InvariantCulture))),
            }));
        }
    }

    internal static class ControlInspectionJson
    {
        /// <summary>
        /// Passes the program source and the fixed argument 10 to ControlInspection.compile and
        /// returns its object unchanged.
        /// </summary>
        internal static JsonObject Invoke(SilsRuntime.Machine target) => ControlInspection.compile(target.program.Source, 10);
    }

    internal sealed class WorkIdPairer : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal static readonly WorkIdPairer Instance = new WorkIdPairer();

        /// <summary>
        /// Pairs each work with its Id, the (id, work) shape that a map keyed by id, such as byId,
        /// is built from.
        /// </summary>
        public override Tuple<string, IrWork> Invoke(IrWork work) => new Tuple<string, IrWork>(work.Id, work);
    }

    /// <summary>
    /// Chooser over writer-map entries. It keeps only channels whose recorded writer is the
    /// captured work id and pairs each kept channel with the frame's output value.
    /// </summary>
    internal sealed class MatchingWriterFilter : FSharpFunc<Tuple<string, SilsWriter>, FSharpOption<Tuple<string, PlantValue>>>
    {
        public SilsFrame current;
        public string id;

        internal MatchingWriterFilter(SilsFrame current, string id)
        {
            this.current = current;
            this.id = id;
        }

        public override FSharpOption<Tuple<string, PlantValue>> Invoke(Tuple<string, SilsWriter> pair)
        {
            string channel = pair.Item1;
            SilsWriter writer = pair.Item2;
            // Uses the map indexer, not TryFind, so a written channel with no entry in
            // OutputValues raises KeyNotFoundException rather than being skipped. A non-matching
            // writer returns null, which F# reads as None, so Choose drops the pair.
            return string.Equals(writer.workId, id) ? FSharpOption<Tuple<string, PlantValue>>.Some(new Tuple<string, PlantValue>(channel, current.frameControl.OutputValues[channel])) : null;
        }
    }

    internal sealed class OutputChannelSelector : FSharpFunc<SilsOutputWrite, string>
    {
        internal static readonly OutputChannelSelector Instance = new OutputChannelSelector();

        /// <summary>
        /// Projection used to reduce output writes to bare channel names.
        /// </summary>
        public override string Invoke(SilsOutputWrite output) => output.Channel;
    }

    internal sealed class CallPlanOutputs : FSharpFunc<SilsCallPlan, FSharpList<SilsOutputWrite>>
    {
        internal static readonly CallPlanOutputs Instance = new CallPlanOutputs();

        /// <summary>
        /// Used with Collect to join the outputs of many call plans into one list.
        /// </summary>
        public override FSharpList<SilsOutputWrite> Invoke(SilsCallPlan call) => call.Outputs;
    }

    internal sealed class CallTargetFilter : FSharpFunc<SilsCallPlan, bool>
    {
        public string id;

        internal CallTargetFilter(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Ordinal comparison: keeps only calls whose Target exactly equals the captured work id.
        /// </summary>
        public override bool Invoke(SilsCallPlan call) => string.Equals(call.Target, id);
    }

    internal sealed class ChannelValueLookup : FSharpFunc<string, FSharpOption<Tuple<string, PlantValue>>>
    {
        public SilsFrame current;

        internal ChannelValueLookup(SilsFrame current)
        {
            this.current = current;
        }

        /// <summary>
        /// A channel with no output value becomes None, so Choose quietly leaves it out of the
        /// typed outputs.
        /// </summary>
        public override FSharpOption<Tuple<string, PlantValue>> Invoke(string channel)
        {
            FSharpOption<PlantValue> value = MapModule.TryFind(channel, current.frameControl.OutputValues);
            return value != null ? FSharpOption<Tuple<string, PlantValue>>.Some(new Tuple<string, PlantValue>(channel, value.Value)) : null;
        }
    }

    internal sealed class ChannelValueJson : FSharpFunc<Tuple<string, PlantValue>, JsonObject>
    {
        public SilsFrame current;
        public string id;

        internal ChannelValueJson(SilsFrame current, string id)
        {
            this.current = current;
            this.id = id;
        }

        /// <summary>
        /// Describes one channel value along with whoever actually wrote it. When the writer map
        /// has no entry, both writer options are None and isCurrentWriter is false.
        /// </summary>
        public override JsonObject Invoke(Tuple<string, PlantValue> pair)
        {
            string channel = pair.Item1;
            PlantValue value = pair.Item2;
            FSharpOption<SilsWriter> writer = MapModule.TryFind(channel, current.frameControl.WriterMap);
            FSharpOption<string> writerWorkId = writer != null ? FSharpOption<string>.Some(writer.Value.workId) : null;
            FSharpOption<int> writerExecId = writer != null ? FSharpOption<int>.Some(writer.Value.execId) : null;
            // True only when a writer exists and its workId matches the work being described, so a
            // channel another work has overwritten reports false.
            bool isCurrentWriter = writer != null && string.Equals(writer.Value.workId, id);
            return record(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("channel", JsonSerializer.SerializeToNode(channel)),
                new Tuple<string, JsonNode>("value", PlantIrJson.valueToJson(value)),
                new Tuple<string, JsonNode>("binding", JsonSerializer.SerializeToNode("DECLARED_COMMITTED_CHANNEL_IMAGE")),
                new Tuple<string, JsonNode>("actualWriterWorkId", JsonSerializer.SerializeToNode(writerWorkId)),
                new Tuple<string, JsonNode>("actualWriterExecId", JsonSerializer.SerializeToNode(writerExecId)),
                new Tuple<string, JsonNode>("isCurrentWriter", JsonSerializer.SerializeToNode(isCurrentWriter)),
            }));
        }
    }

    internal sealed class WorkRuntimeStateJson : FSharpFunc<Tuple<string, WorkRuntimeState>, JsonObject>
    {
        public SilsRuntime.Machine machine;
        public SilsFrame current;
        public FSharpMap<string, IrWork> byId;

        internal WorkRuntimeStateJson(SilsRuntime.Machine machine, SilsFrame current, FSharpMap<string, IrWork> byId)
        {
            this.machine = machine;
            this.current = current;
            this.byId = byId;
        }

        /// <summary>
        /// Both byId[id] and WorkPlans[id] use the F# map indexer, so an id missing from either map
        /// raises KeyNotFoundException instead of producing a record.
        /// </summary>
        public override JsonObject Invoke(Tuple<string, WorkRuntimeState> entry)
        {
            string id = entry.Item1;
            WorkRuntimeState state = entry.Item2;
            IrWork work = byId[id];
            // Channels whose last recorded writer is this work, each paired with its current
            // output value.
            FSharpList<Tuple<string, PlantValue>> committed = ListModule.Choose(new MatchingWriterFilter(current, id), MapModule.ToList(current.frameControl.WriterMap));
            // The channel set is this work's declared plan outputs plus the outputs of every call
            // that targets it, with duplicates removed and sorted. For example, plan outputs [b;
            // a] and a targeting call writing [a; c] give [a; b; c].
            FSharpList<string> channels = ListModule.Sort(ListModule.Distinct(ListModule.Map(OutputChannelSelector.Instance,
                ListModule.Append(machine.program.WorkPlans[id].Outputs, ListModule.Collect(CallPlanOutputs.Instance, ListModule.Filter(new CallTargetFilter(id), machine.program.Calls))))));
            // Drops any channel from that set that has no value in the frame yet.
            FSharpList<Tuple<string, PlantValue>> typed = ListModule.Choose(new ChannelValueLookup(current), channels);
            JsonNode qCommitted = null;
            // qCommitted is filled only when exactly one channel is committed by this work and its
            // value is a PlantBool. With zero channels, two or more, or a non-bool value, the key
            // is still written with a null node.
            if (committed.Length == 1 && committed.Head.Item2 is PlantValue.PlantBool boolean)
            {
                qCommitted = JsonSerializer.SerializeToNode(boolean.Item);
            }
            // Unlike WorkStateEntryJson, execId is written as a number. The watchdog from the
            // program's execution options, when set, takes precedence over the work's own resolved
            // watchdog.
            return record(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("id", JsonSerializer.SerializeToNode(id)),
                new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode(state.phaseValue.Tag switch
                {
                    1 => "Going",
                    2 => "Finish",
                    _ => "Ready",
                })),
                new Tuple<string, JsonNode>("execId", JsonSerializer.SerializeToNode(state.execIdValue)),
                new Tuple<string, JsonNode>("elapsedMs", JsonSerializer.SerializeToNode(state.elapsedMsValue)),
                new Tuple<string, JsonNode>("durationMs", JsonSerializer.SerializeToNode(work.DurationMs)),
                new Tuple<string, JsonNode>("watchdogMs", JsonSerializer.SerializeToNode(Operators.DefaultArg(machine.program.ExecutionOptions.WatchdogMs, work.ResolvedWatchdogMs))),
                new Tuple<string, JsonNode>("qCommitted", qCommitted),
                new Tuple<string, JsonNode>("outputIntent", JsonSerializer.SerializeToNode(state.outputIntentFlag)),
                new Tuple<string, JsonNode>("tokenRootId", JsonSerializer.SerializeToNode(state.tokenRootIdValue)),
                new Tuple<string, JsonNode>("typedOutputs", array(ListModule.Map(new ChannelValueJson(current, id), typed))),
            }));
        }
    }

    /// <summary>
    /// Summary form of a call receipt: the call id goes under "id" and the exec ids stay numeric,
    /// while the phase is canonicalized in the same way as the detailed form.
    /// </summary>
    internal sealed class CallReceiptSummaryJson : FSharpFunc<Tuple<string, SilsCallReceipt>, JsonObject>
    {
        internal static readonly CallReceiptSummaryJson Instance = new CallReceiptSummaryJson();

        public override JsonObject Invoke(Tuple<string, SilsCallReceipt> entry)
        {
            SilsCallReceipt call = entry.Item2;
            return record(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("id", JsonSerializer.SerializeToNode(call.callId)),
                new Tuple<string, JsonNode>("callerWorkId", JsonSerializer.SerializeToNode(call.callerWorkId)),
                new Tuple<string, JsonNode>("targetWorkId", JsonSerializer.SerializeToNode(call.targetWorkId)),
                new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode(RtCallPhase.canonicalizeOr("Unissued", call.phase))),
                new Tuple<string, JsonNode>("callerExecId", JsonSerializer.SerializeToNode(call.callerExecId)),
                new Tuple<string, JsonNode>("targetExecId", JsonSerializer.SerializeToNode(call.targetExecId)),
            }));
        }
    }

    internal sealed partial class ControlDecisionJson : FSharpFunc<ControlRuntimeDecision, JsonObject>
    {
        /// <summary>
        /// Holds no captured state; each instance maps any decision on its own.
        /// </summary>
        internal ControlDecisionJson()
        {
        }

        /// <summary>
        /// Field names are renamed on output: ScanNumber becomes "scan", ReasonText becomes
        /// "reasonCode" and ExpressionOpt becomes "expressionText". The value map is handed to
        /// JsonSerializer as a whole instead of being built pair by pair.
        /// </summary>
        public override JsonObject Invoke(ControlRuntimeDecision decision) => record(ListModule.OfArray(new[]
        {
            new Tuple<string, JsonNode>("id", JsonSerializer.SerializeToNode(decision.IdText)), new Tuple<string, JsonNode>("scan", JsonSerializer.SerializeToNode(decision.ScanNumber)),
            new Tuple<string, JsonNode>("ownerId", JsonSerializer.SerializeToNode(decision.OwnerIdentifier)), new Tuple<string, JsonNode>("stageId", JsonSerializer.SerializeToNode(decision.StageIdentifier)),
            new Tuple<string, JsonNode>("kind", JsonSerializer.SerializeToNode(decision.KindName)), new Tuple<string, JsonNode>("result", JsonSerializer.SerializeToNode(decision.ResultFlag)),
            new Tuple<string, JsonNode>("reasonCode", JsonSerializer.SerializeToNode(decision.ReasonText)), new Tuple<string, JsonNode>("expressionText", JsonSerializer.SerializeToNode(decision.ExpressionOpt)),
            new Tuple<string, JsonNode>("values", JsonSerializer.SerializeToNode(decision.ValueMap)),
        }));
    }
}
