/*
 * These closures turn runtime state into JSON snapshot records for works and calls.
 * WorkStateJsonBuilder reads a work's state through role-tagged program variables, using the
 * supplied name readers. WorkSlotJsonBuilder and CallSlotJsonBuilder read engine slots directly
 * instead. A work's typed outputs are built in three steps: OutputChannelNameSelector picks the
 * channel names the work writes, CommittedOutputLookup keeps only names that have a committed
 * value, and CommittedOutputNodeBuilder turns each remaining pair into a record. Both work
 * builders derive the phase the same way: a phase code wins, then fault, running and finish flags
 * are checked in that order, with Ready as the fallback.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using static Melronor.Codegen.TypedPlcIr;
using Melronor.Ir;
using static Melronor.Rt.RtHils;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class DsRtSilsRuntime
    {
        /// Matches an io-channel writer that belongs to the captured work.
        internal sealed partial class WriterOfWorkPredicate : FSharpFunc<IoChannelWriterSpecV2, bool>
        {
            /// <summary>
            /// Captures the work whose id every writer is compared against.
            /// </summary>
            internal WriterOfWorkPredicate(IrWork w)
            {
                this.Work9 = w;
            }

            public override bool Invoke(IoChannelWriterSpecV2 wr)
            {
                // The static string.Equals compares ordinally and case-sensitively, so ids that
                // differ only in case do not match.
                return string.Equals(wr.WriterWorkId, Work9.Id);
            }
        }

        /// Output channel written by the captured work: plant channel, else PLC
        /// address, else the logical path.
        [Serializable]
        internal sealed class OutputChannelNameSelector : FSharpFunc<IoChannelBindingV2, FSharpOption<string>>
        {
            public IrWork Work10;

            internal OutputChannelNameSelector(IrWork w)
            {
                this.Work10 = w;
            }

            public override FSharpOption<string> Invoke(IoChannelBindingV2 ch)
            {
                // The direction is compared with F# generic equality because it is a union value.
                // An input binding fails here even if this work appears among its writers.
                bool isOutput = ch.Direction.Equals(IoDirectionV2.IoDirOutput, LanguagePrimitives.GenericEqualityComparer);
                // Only output channels with at least one writer from this work yield a name. Every
                // other binding returns None, and ListModule.Choose drops it.
                if (isOutput && ListModule.Exists(new WriterOfWorkPredicate(Work10), ch.Writers))
                {
                    // A null FSharpOption is None, so the plant channel is preferred and the PLC
                    // address is the fallback. For example, a binding with no plant channel and a
                    // PLC address of Some "Q0.1" yields "Q0.1".
                    FSharpOption<string> plant = ch.PlantChannel != null ? ch.PlantChannel : ch.PlcAddressOpt;
                    FSharpOption<string> logical = FSharpOption<string>.Some(ch.LogicalPath);
                    // logical is always Some, so a matched channel never yields None. In the last
                    // case the logical path itself is used as the name.
                    return plant != null ? plant : logical;
                }
                return null;
            }
        }

        /// Committed typed-output record bound to the controller's committed binding.
        [Serializable]
        internal sealed class CommittedOutputNodeBuilder : FSharpFunc<Tuple<string, PlantValue>, JsonNode>
        {
            /// <summary>
            /// Becomes the binding label with "_COMMITTED" appended. For example, a kind of "X"
            /// gives "X_COMMITTED".
            /// </summary>
            public string controllerKind;
            /// <summary>
            /// One flag per work, copied into every output record so each reports the work's
            /// current output intent.
            /// </summary>
            public bool outIntent;

            internal CommittedOutputNodeBuilder(string controllerKind, bool outIntent)
            {
                this.controllerKind = controllerKind;
                this.outIntent = outIntent;
            }

            public override JsonNode Invoke(Tuple<string, PlantValue> tupledArg)
            {
                string channel = tupledArg.Item1;
                PlantValue value = tupledArg.Item2;
                // The four key/node pairs are passed to record in this fixed order. The value node
                // comes from PlantIrCompiler.scalarJson rather than the plain serializer.
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("channel", JsonSerializer.SerializeToNode(channel)),
                    new Tuple<string, JsonNode>("value", PlantIrCompiler.scalarJson(value)),
                    new Tuple<string, JsonNode>("binding", JsonSerializer.SerializeToNode(string.Concat(controllerKind, "_COMMITTED"))),
                    new Tuple<string, JsonNode>("isCurrentWriter", JsonSerializer.SerializeToNode(outIntent))
                }));
            }
        }

        /// Pairs a channel with its committed plant value, if any.
        [Serializable]
        internal sealed class CommittedOutputLookup : FSharpFunc<string, FSharpOption<Tuple<string, PlantValue>>>
        {
            /// <summary>
            /// Keyed by channel name. A lookup only hits when the key equals the name produced by
            /// OutputChannelNameSelector, whether that is a plant channel, a PLC address or a
            /// logical path.
            /// </summary>
            public FSharpMap<string, PlantValue> committedOutputs;

            internal CommittedOutputLookup(FSharpMap<string, PlantValue> committedOutputs)
            {
                this.committedOutputs = committedOutputs;
            }

            public override FSharpOption<Tuple<string, PlantValue>> Invoke(string ch)
            {
                // A channel with no committed value gives None (null). Returning null drops it
                // from the Choose result.
                FSharpOption<PlantValue> found = MapModule.TryFind(ch, committedOutputs);
                if (found == null)
                {
                    return null;
                }
                return FSharpOption<Tuple<string, PlantValue>>.Some(new Tuple<string, PlantValue>(ch, found.Value));
            }
        }

        /// Work state record read through the typed program's role variables.
        [Serializable]
        internal sealed class WorkStateJsonBuilder : FSharpFunc<IrWork, JsonNode>
        {
            public string controllerKind;
            public DsRtSilsRuntime.CompiledSilsRtBundle compiled;
            public FSharpFunc<string, bool> readBoolByName;
            public FSharpFunc<string, int> readIntByName;
            public FSharpMap<string, PlantValue> committedOutputs;
            public FSharpList<PlcVarSpec> vars;

            internal WorkStateJsonBuilder(string controllerKind, DsRtSilsRuntime.CompiledSilsRtBundle compiled, FSharpFunc<string, bool> readBoolByName, FSharpFunc<string, int> readIntByName, FSharpMap<string, PlantValue> committedOutputs, FSharpList<PlcVarSpec> vars)
            {
                this.controllerKind = controllerKind;
                this.compiled = compiled;
                this.readBoolByName = readBoolByName;
                this.readIntByName = readIntByName;
                this.committedOutputs = committedOutputs;
                this.vars = vars;
            }

            public override JsonNode Invoke(IrWork w)
            {
                string phase;
                // If the work has a PHASE role variable, its integer code decides the phase and
                // none of the flag variables below are read.
                FSharpOption<string> phaseVar = FindVarNameByRoleWid(vars, "PHASE", w.Id);
                if (phaseVar != null)
                {
                    phase = phaseStringOfCode(readIntByName.Invoke(phaseVar.Value));
                }
                else if (ReadBoolByRoleWid(readBoolByName, vars, "FAULT_HS03", w.Id))
                {
                    phase = "Fault";
                }
                else if (ReadBoolByRoleWid(readBoolByName, vars, "GOING", w.Id))
                {
                    phase = "Going";
                }
                else if (ReadBoolByRoleWid(readBoolByName, vars, "FINISH", w.Id))
                {
                    phase = "Finish";
                }
                else
                {
                    // Reached when no phase variable exists and none of the three flags reads
                    // true.
                    phase = "Ready";
                }

                // Read once, then reused both for the record's outputIntent field and for every
                // typed-output record.
                bool outIntent = ReadBoolByRoleWid(readBoolByName, vars, "OUTPUT_INTENT", w.Id);
                // Distinct collapses bindings that resolve to the same name, such as two bindings
                // falling back to one PLC address. Sort then gives a stable ordinal order, so the
                // JSON does not depend on the order of the IoPlan channels.
                FSharpList<string> channels =
                    ListModule.Sort(ListModule.Distinct(ListModule.Choose(new OutputChannelNameSelector(w), compiled.lowered.IoPlan.Channels)));
                // Channels with no committed value are dropped before mapping. As a result,
                // typedOutputs can be shorter than channels, or empty, which serializes as [].
                FSharpList<JsonNode> typedOutputs =
                    ListModule.Map(new CommittedOutputNodeBuilder(controllerKind, outIntent), ListModule.Choose(new CommittedOutputLookup(committedOutputs), channels));

                // execId, elapsedMs and tokenRootId are read by role and emitted as JSON numbers
                // here. The slot builders below emit their exec ids as strings instead.
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("id", JsonSerializer.SerializeToNode(w.Id)),
                    new Tuple<string, JsonNode>("qualifiedId", JsonSerializer.SerializeToNode(w.QualifiedId)),
                    new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode(phase)),
                    new Tuple<string, JsonNode>("execId", JsonSerializer.SerializeToNode(ReadIntByRoleWid(readIntByName, vars, "EXEC_ID", w.Id))),
                    new Tuple<string, JsonNode>("elapsedMs", JsonSerializer.SerializeToNode(ReadIntByRoleWid(readIntByName, vars, "ELAPSED_MS", w.Id))),
                    new Tuple<string, JsonNode>("durationMs", JsonSerializer.SerializeToNode(w.DurationMs)),
                    new Tuple<string, JsonNode>("watchdogMs", JsonSerializer.SerializeToNode(w.ResolvedWatchdogMs)),
                    new Tuple<string, JsonNode>("outputIntent", JsonSerializer.SerializeToNode(outIntent)),
                    new Tuple<string, JsonNode>("tokenRootId", JsonSerializer.SerializeToNode(ReadIntByRoleWid(readIntByName, vars, "TOKEN_ROOT", w.Id))),
                    new Tuple<string, JsonNode>("typedOutputs", new JsonArray(ListModule.ToArray(typedOutputs)))
                }));
            }
        }

        /// <summary>
        /// Matches a variable only when all three hold: its role is CALL_PHASE, it is owned by the
        /// captured work, and its source name equals the captured call's id.
        /// </summary>
        [Serializable]
        internal sealed class CallPhaseVarMatcher2 : FSharpFunc<PlcVarSpec, bool>
        {
            public IrWork Work11;
            public IrCallSpec CallSpec;

            internal CallPhaseVarMatcher2(IrWork w, IrCallSpec cb)
            {
                this.Work11 = w;
                this.CallSpec = cb;
            }

            public override bool Invoke(PlcVarSpec v)
            {
                // Role and owner are checked first; the call id comparison runs only when both
                // match.
                if (string.Equals(v.Role, "CALL_PHASE") && string.Equals(v.OwnerWorkId, Work11.Id))
                {
                    return string.Equals(v.SourceName, CallSpec.CallId);
                }
                return false;
            }
        }

        /// <summary>
        /// The same three-way match as the phase matcher, but for the CALL_TGT_EXEC role.
        /// </summary>
        [Serializable]
        internal sealed class CallTargetExecVarMatcher2 : FSharpFunc<PlcVarSpec, bool>
        {
            public IrWork Work12;
            public IrCallSpec CallSpec;

            internal CallTargetExecVarMatcher2(IrWork w, IrCallSpec cb)
            {
                this.Work12 = w;
                this.CallSpec = cb;
            }

            public override bool Invoke(PlcVarSpec v)
            {
                if (string.Equals(v.Role, "CALL_TGT_EXEC") && string.Equals(v.OwnerWorkId, Work12.Id))
                {
                    return string.Equals(v.SourceName, CallSpec.CallId);
                }
                return false;
            }
        }

        /// Work state record read directly from the engine's slot buffers.
        [Serializable]
        internal sealed class WorkSlotJsonBuilder : FSharpFunc<DsRtSilsRuntime.WorkSlotRefs, JsonNode>
        {
            /// <summary>
            /// Every slot read in Invoke goes through this engine, so the record reflects the
            /// engine's buffers at the moment of the call.
            /// </summary>
            public RtHilsEngine engine;

            internal WorkSlotJsonBuilder(RtHilsEngine engine)
            {
                this.engine = engine;
            }

            public override JsonNode Invoke(DsRtSilsRuntime.WorkSlotRefs wr)
            {
                string phase;
                FSharpOption<int> phaseSlot = wr.phaseSlotValue;
                // When a phase slot exists, its code decides the phase directly, just as the PHASE
                // variable does in WorkStateJsonBuilder.
                if (phaseSlot != null)
                {
                    phase = phaseStringOfCode(engine.ReadIntSlot(phaseSlot.Value));
                }
                else if (ReadBoolFromSlot(engine, wr.faultHs03SlotValue))
                {
                    phase = "Fault";
                }
                else if (ReadBoolFromSlot(engine, wr.ExecSlot))
                {
                    phase = "Going";
                }
                else if (ReadBoolFromSlot(engine, wr.finishSlotValue))
                {
                    phase = "Finish";
                }
                else
                {
                    phase = "Ready";
                }

                // Read as a long and written as an invariant-culture string, so 42 becomes "42"
                // regardless of the current culture.
                long execId = ReadIntFromSlot(engine, wr.execIdSlotValue);
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("workId", JsonSerializer.SerializeToNode(wr.Work2.Id)),
                    new Tuple<string, JsonNode>("execId", JsonSerializer.SerializeToNode(execId.ToString(CultureInfo.InvariantCulture))),
                    new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode(phase)),
                    new Tuple<string, JsonNode>("elapsedMs", JsonSerializer.SerializeToNode(ReadIntFromSlot(engine, wr.elapsedSlotValue)))
                }));
            }
        }

        /// Call state record read directly from the engine's slot buffers.
        [Serializable]
        internal sealed class CallSlotJsonBuilder : FSharpFunc<DsRtSilsRuntime.CallSlotRefs, JsonNode>
        {
            public RtHilsEngine engine;

            internal CallSlotJsonBuilder(RtHilsEngine engine)
            {
                this.engine = engine;
            }

            public override JsonNode Invoke(DsRtSilsRuntime.CallSlotRefs cr)
            {
                // A call's phase comes only from its phase slot code; there is no flag fallback
                // chain as there is for works.
                string phase = callPhaseStringOfCode(ReadIntFromSlot(engine, cr.PhaseSlotValue));
                // Both exec ids are converted with the invariant culture in the record below, so
                // they appear as digit strings.
                long callerExecId = ReadIntFromSlot(engine, cr.CallerExecKey);
                long targetExecId = ReadIntFromSlot(engine, cr.TargetExecKey);
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("callId", JsonSerializer.SerializeToNode(cr.CallSpecData.CallId)),
                    new Tuple<string, JsonNode>("callerWorkId", JsonSerializer.SerializeToNode(cr.CallerWorkKey)),
                    new Tuple<string, JsonNode>("targetWorkId", JsonSerializer.SerializeToNode(cr.CallSpecData.TargetWorkId)),
                    new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode(phase)),
                    new Tuple<string, JsonNode>("callerExecId", JsonSerializer.SerializeToNode(callerExecId.ToString(CultureInfo.InvariantCulture))),
                    new Tuple<string, JsonNode>("targetExecId", JsonSerializer.SerializeToNode(targetExecId.ToString(CultureInfo.InvariantCulture)))
                }));
            }
        }

        /// Committed typed-output record on the wire's committed binding.
        [Serializable]
        internal sealed class WireCommittedOutputJsonMapper : FSharpFunc<Tuple<string, PlantValue>, JsonNode>
        {
            /// <summary>
            /// Shared by every record this mapper builds. Unlike CommittedOutputNodeBuilder, the
            /// binding label here is the fixed DS_RT_PC_WIRE_COMMITTED and does not depend on a
            /// controller kind.
            /// </summary>
            public bool outIntent;

            internal WireCommittedOutputJsonMapper(bool outIntent)
            {
                this.outIntent = outIntent;
            }

            public override JsonNode Invoke(Tuple<string, PlantValue> tupledArg)
            {
                string channel = tupledArg.Item1;
                PlantValue value = tupledArg.Item2;
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("channel", JsonSerializer.SerializeToNode(channel)),
                    new Tuple<string, JsonNode>("value", PlantIrCompiler.scalarJson(value)),
                    new Tuple<string, JsonNode>("binding", JsonSerializer.SerializeToNode("DS_RT_PC_WIRE_COMMITTED")),
                    new Tuple<string, JsonNode>("isCurrentWriter", JsonSerializer.SerializeToNode(outIntent))
                }));
            }
        }

        /// <summary>
        /// Behaves exactly like CommittedOutputLookup: it pairs a channel with its committed value,
        /// or returns None when the map has no entry for that channel.
        /// </summary>
        [Serializable]
        internal sealed class CommittedOutputPairLookup : FSharpFunc<string, FSharpOption<Tuple<string, PlantValue>>>
        {
            public FSharpMap<string, PlantValue> committedOutputs;

            internal CommittedOutputPairLookup(FSharpMap<string, PlantValue> committedOutputs)
            {
                this.committedOutputs = committedOutputs;
            }

            public override FSharpOption<Tuple<string, PlantValue>> Invoke(string ch)
            {
                // A channel missing from the map yields null, so a Choose over channels silently
                // skips it.
                FSharpOption<PlantValue> found = MapModule.TryFind(ch, committedOutputs);
                if (found == null)
                {
                    return null;
                }
                return FSharpOption<Tuple<string, PlantValue>>.Some(new Tuple<string, PlantValue>(ch, found.Value));
            }
        }

        [Serializable]
        internal sealed partial class WorkSlotOutputsMapper : FSharpFunc<DsRtSilsRuntime.WorkSlotRefs, JsonNode>
        {
            /// <summary>
            /// The constructor stores both arguments as given. The committed-output map is the same
            /// channel-keyed map used by the lookups above.
            /// </summary>
            public RtHilsEngine engine;
            public FSharpMap<string, PlantValue> committedOutputs;

            internal WorkSlotOutputsMapper(RtHilsEngine engine, FSharpMap<string, PlantValue> committedOutputs)
            {
                this.engine = engine;
                this.committedOutputs = committedOutputs;
            }
        }
    }
}
