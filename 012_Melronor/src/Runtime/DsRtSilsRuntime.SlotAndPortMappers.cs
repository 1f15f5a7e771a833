/*
 * Turns live engine slot values into JSON records for works and calls, and supplies the small
 * function objects that F# list operations elsewhere in the runtime are given. The work and call
 * mappers read slots through the captured engine at each Invoke, so every record is a snapshot
 * taken at that moment. The forwarder classes form chains for curried functions: each stage
 * applies its Inner to one argument and wraps the partial result in the next stage, until the last
 * stage returns the inner function's final value. The remaining classes filter plant ports and PLC
 * variable specs, and pair plant programs with fresh machines.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Rt;
using Melronor.Codegen;

namespace Melronor.Runtime
{
  public static partial class DsRtSilsRuntime
  {
    internal sealed partial class WorkSlotOutputsMapper : FSharpFunc<WorkSlotRefs, JsonNode>
    {
      /// <summary>
      /// Builds one work's JSON snapshot. It first derives a phase string, then gathers typed
      /// outputs for the declared out channels, then assembles the record from slot reads and the
      /// work's static settings.
      /// </summary>
      public override JsonNode Invoke(WorkSlotRefs wr)
      {
        // Phase comes from a fixed order of checks. A dedicated phase slot wins outright. Without
        // one, Fault beats Going, Going beats Finish, and Ready is the fallback. For example, exec
        // and finish both true gives "Going".
        string phase;
        FSharpOption<int> phaseSlot = wr.phaseSlotValue;
        // The phase slot is an F# option, and null stands for None. When it is present, its
        // integer code alone decides the phase, and the boolean slots are never consulted.
        if (phaseSlot != null)
        {
          int idx = phaseSlot.Value;
          phase = phaseStringOfCode(engine.ReadIntSlot(idx));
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
        // Read once and used twice: as the "outputIntent" field and as the argument to each typed
        // output's JSON mapper, so both see the same value.
        bool outputIntent = ReadBoolFromSlot(engine, wr.outputIntentSlotValue);
        // Choose runs the committed-output lookup on each declared channel and drops channels
        // whose lookup yields None. Map then turns each surviving (name, value) pair into JSON.
        // The result follows the order of declaredOutChannelsValue.
        FSharpList<JsonNode> typedOutputs = ListModule.Map<Tuple<string, PlantValue>, JsonNode>((FSharpFunc<Tuple<string, PlantValue>, JsonNode>)new WireCommittedOutputJsonMapper(outputIntent), ListModule.Choose<string, Tuple<string, PlantValue>>((FSharpFunc<string, FSharpOption<Tuple<string, PlantValue>>>)new CommittedOutputPairLookup(committedOutputs), wr.declaredOutChannelsValue));
        // durationMs and watchdogMs come from the work definition. execId, elapsedMs and
        // tokenRootId are read from slots now, so two calls can differ in those fields only.
        return @record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", JsonSerializer.SerializeToNode<string>(wr.Work2.Id, (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("qualifiedId", JsonSerializer.SerializeToNode<string>(wr.Work2.QualifiedId, (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode<string>(phase, (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("execId", JsonSerializer.SerializeToNode<int>(ReadIntFromSlot(engine, wr.execIdSlotValue), (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("elapsedMs", JsonSerializer.SerializeToNode<int>(ReadIntFromSlot(engine, wr.elapsedSlotValue), (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("durationMs", JsonSerializer.SerializeToNode<int>(wr.Work2.DurationMs, (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("watchdogMs", JsonSerializer.SerializeToNode<int>(wr.Work2.ResolvedWatchdogMs, (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("outputIntent", JsonSerializer.SerializeToNode<bool>(outputIntent, (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("tokenRootId", JsonSerializer.SerializeToNode<int>(ReadIntFromSlot(engine, wr.tokenRootSlotValue), (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("typedOutputs", (JsonNode)new JsonArray(ListModule.ToArray<JsonNode>(typedOutputs))),
          FSharpList<Tuple<string, JsonNode>>.Empty)))))))))));
      }
    }

    /// <summary>
    /// Function object that, for each call's slot references, builds a JSON record describing that
    /// call's current state. It is used where an F# function from CallSlotRefs to JsonNode is
    /// expected.
    /// </summary>
    [Serializable]
    internal sealed class CallSlotJsonMapper : FSharpFunc<CallSlotRefs, JsonNode>
    {
      /// <summary>
      /// Engine that every slot read in Invoke goes through. It is fixed at construction, so a
      /// mapper always reports on one engine.
      /// </summary>
      public RtHils.RtHilsEngine engine;

      [DebuggerNonUserCode]
      internal CallSlotJsonMapper(RtHils.RtHilsEngine engine)
      {
        this.engine = engine;
      }

      /// <summary>
      /// Ids come from the call spec and the caller work key. Phase is an integer slot decoded by
      /// callPhaseStringOfCode, and the caller and target exec ids are integer slots read at call
      /// time.
      /// </summary>
      public override JsonNode Invoke(CallSlotRefs cr)
      {
        return @record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", JsonSerializer.SerializeToNode<string>(cr.CallSpecData.CallId, (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("callerWorkId", JsonSerializer.SerializeToNode<string>(cr.CallerWorkKey, (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("targetWorkId", JsonSerializer.SerializeToNode<string>(cr.CallSpecData.TargetWorkId, (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode<string>(callPhaseStringOfCode(ReadIntFromSlot(engine, cr.PhaseSlotValue)), (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("callerExecId", JsonSerializer.SerializeToNode<int>(ReadIntFromSlot(engine, cr.CallerExecKey), (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("targetExecId", JsonSerializer.SerializeToNode<int>(ReadIntFromSlot(engine, cr.TargetExecKey), (JsonSerializerOptions)null)),
          FSharpList<Tuple<string, JsonNode>>.Empty)))))));
      }
    }

    /// <summary>
    /// Last stage of the three-argument chain started by ReceiptHashFormatter. It hands its string
    /// argument to the inner function and returns that function's result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringIdentityForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringIdentityForwarder(FSharpFunc<string, string> Inner)
      {
        this.Inner = Inner;
      }

      public override string Invoke(string arg30)
      {
        return Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the string -&gt; int -&gt; string chain. Applying the int yields the inner
    /// partial function, wrapped so the final string argument also passes through a forwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringCurryForwarder : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal IntToStringCurryForwarder(FSharpFunc<int, FSharpFunc<string, string>> Inner)
      {
        this.Inner = Inner;
      }

      public override FSharpFunc<string, string> Invoke(int arg20)
      {
        FSharpFunc<string, string> clo3 = Inner.Invoke(arg20);
        return new StringIdentityForwarder(clo3);
      }
    }

    /// <summary>
    /// Entry stage of a three-argument curried string function. For arguments "a", 1 and "b", the
    /// calls go Inner("a"), then the result applied to 1, then that result applied to "b". Each
    /// step happens when its own argument arrives.
    /// </summary>
    [Serializable]
    internal sealed class ReceiptHashFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal ReceiptHashFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner)
      {
        this.Inner = Inner;
      }

      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
      {
        // Inner is applied here, not deferred. Any work the inner function does on the first
        // argument runs now, even if the later arguments are never supplied.
        FSharpFunc<int, FSharpFunc<string, string>> clo2 = Inner.Invoke(arg10);
        return new IntToStringCurryForwarder(clo2);
      }
    }

    /// <summary>
    /// Final stage of the two-argument chain built by ErrorLogFormatter. It returns the inner
    /// result for the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringSuffixForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringSuffixForwarder(FSharpFunc<string, string> Inner)
      {
        this.Inner = Inner;
      }

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry stage of a string -&gt; string -&gt; string curried function. It applies Inner to the
    /// first string and wraps the partial function in StringSuffixForwarder.
    /// </summary>
    [Serializable]
    internal sealed class ErrorLogFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal ErrorLogFormatter(FSharpFunc<string, FSharpFunc<string, string>> Inner)
      {
        this.Inner = Inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = Inner.Invoke(arg10);
        return new StringSuffixForwarder(clo2);
      }
    }

    /// <summary>
    /// Selects sensor-output ports. It returns Some(channel, value type) for ports whose direction
    /// is SensorOutput and None for every other direction, so it can be passed straight to
    /// List.choose.
    /// </summary>
    [Serializable]
    internal sealed class SensorOutputPortMatcher : FSharpFunc<PlantPort, FSharpOption<Tuple<string, PlantPortType>>>
    {
      /// <summary>
      /// Single shared instance, created in the static constructor. The class holds no state, so
      /// reusing one object for all calls is enough.
      /// </summary>
      internal static readonly SensorOutputPortMatcher SensorOutputFilter;

      [DebuggerNonUserCode]
      internal SensorOutputPortMatcher()
      {
      }

      public override FSharpOption<Tuple<string, PlantPortType>> Invoke(PlantPort pt)
      {
        PlantPortDirection arg0_ = pt.Direction;
        // The direction is compared with F#'s generic equality comparer, so the match is
        // structural equality on PlantPortDirection.
        return arg0_.Equals(PlantPortDirection.SensorOutput, LanguagePrimitives.GenericEqualityComparer) ? FSharpOption<Tuple<string, PlantPortType>>.Some(new Tuple<string, PlantPortType>(pt.Channel, pt.ValueType)) : null;
      }

      static SensorOutputPortMatcher()
      {
        SensorOutputFilter = new SensorOutputPortMatcher();
      }
    }

    /// <summary>
    /// Maps a plant program to the list of its sensor-output ports, given as (channel, value type)
    /// pairs.
    /// </summary>
    [Serializable]
    internal sealed class PlantPortCollector : FSharpFunc<PlantProgram, FSharpList<Tuple<string, PlantPortType>>>
    {
      internal static readonly PlantPortCollector Default;

      [DebuggerNonUserCode]
      internal PlantPortCollector()
      {
      }

      public override FSharpList<Tuple<string, PlantPortType>> Invoke(PlantProgram p)
      {
        // Choose keeps the ports' original order and drops every port that is not a sensor output.
        // A program with no ports, or with no sensor outputs, yields an empty list.
        return ListModule.Choose<PlantPort, Tuple<string, PlantPortType>>((FSharpFunc<PlantPort, FSharpOption<Tuple<string, PlantPortType>>>)SensorOutputPortMatcher.SensorOutputFilter, p.Ports);
      }

      static PlantPortCollector()
      {
        Default = new PlantPortCollector();
      }
    }

    /// <summary>
    /// Predicate over (name, producer type, slot kind, int, int) tuples. It is true when the name
    /// is absent from the declared sensor map, or when it is declared with a different port type.
    /// </summary>
    [Serializable]
    internal sealed class MissingInputPredicate : FSharpFunc<Tuple<string, PlantPortType, RtHils.RtSlotKind, int, int>, bool>
    {
      /// <summary>
      /// Declared sensor channel names mapped to their port types. Captured once, it is the only
      /// thing the tuples are checked against.
      /// </summary>
      public FSharpMap<string, PlantPortType> declaredSensorMap;

      [DebuggerNonUserCode]
      internal MissingInputPredicate(FSharpMap<string, PlantPortType> declaredSensorMap)
      {
        this.declaredSensorMap = declaredSensorMap;
      }

      /// <summary>
      /// The result depends only on Item1 and Item2. With "x" declared as type T, ("x", T, ...)
      /// gives false, ("x", U, ...) for another type U gives true, and a name missing from the map
      /// gives true.
      /// </summary>
      public override bool Invoke(Tuple<string, PlantPortType, RtHils.RtSlotKind, int, int> tupledArg)
      {
        string name = tupledArg.Item1;
        PlantPortType producerType = tupledArg.Item2;
        RtHils.RtSlotKind item3 = tupledArg.Item3;
        int item4 = tupledArg.Item4;
        int item5 = tupledArg.Item5;
        FSharpOption<PlantPortType> arg1_ = MapModule.TryFind<string, PlantPortType>(name, declaredSensorMap);
        FSharpOption<PlantPortType> fsharpOption = arg1_;
        PlantPortType declaredType;
        if (fsharpOption != null)
        {
          declaredType = fsharpOption.Value;
          // Generic structural equality decides the match. The predicate negates it, so it returns
          // true on a mismatch.
          return !declaredType.Equals(producerType, LanguagePrimitives.GenericEqualityComparer);
        }
        else
        {
          return true;
        }
      }
    }

    /// <summary>
    /// Second stage of the string -&gt; PlantPortType -&gt; string chain. It passes the port type
    /// to the inner function and returns its string.
    /// </summary>
    [Serializable]
    internal sealed class PortTypeNameForwarder : FSharpFunc<PlantPortType, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<PlantPortType, string> Inner;

      [DebuggerNonUserCode]
      internal PortTypeNameForwarder(FSharpFunc<PlantPortType, string> Inner)
      {
        this.Inner = Inner;
      }

      public override string Invoke(PlantPortType arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry stage of a two-argument curried formatter taking a string and a port type. It applies
    /// Inner to the string and wraps the partial result in PortTypeNameForwarder.
    /// </summary>
    [Serializable]
    internal sealed class PlantInputFormatter : FSharpFunc<string, FSharpFunc<PlantPortType, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<PlantPortType, string>> Inner;

      [DebuggerNonUserCode]
      internal PlantInputFormatter(FSharpFunc<string, FSharpFunc<PlantPortType, string>> Inner)
      {
        this.Inner = Inner;
      }

      public override FSharpFunc<PlantPortType, string> Invoke(string arg10)
      {
        FSharpFunc<PlantPortType, string> clo2 = Inner.Invoke(arg10);
        return new PortTypeNameForwarder(clo2);
      }
    }

    /// <summary>
    /// Second stage of EntryWorkFormatter's two-string chain. It returns the inner function's
    /// result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringSecondForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringSecondForwarder(FSharpFunc<string, string> Inner)
      {
        this.Inner = Inner;
      }

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry stage of a string -&gt; string -&gt; string function. It applies Inner to the first
    /// string and wraps the partial result in StringSecondForwarder.
    /// </summary>
    [Serializable]
    internal sealed class EntryWorkFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal EntryWorkFormatter(FSharpFunc<string, FSharpFunc<string, string>> Inner)
      {
        this.Inner = Inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = Inner.Invoke(arg10);
        return new StringSecondForwarder(clo2);
      }
    }

    /// <summary>
    /// Second stage for StringPairCurryStep. It applies the inner function to the second string and
    /// returns the result.
    /// </summary>
    [Serializable]
    internal sealed class StringFirstForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFirstForwarder(FSharpFunc<string, string> Inner)
      {
        this.Inner = Inner;
      }

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry stage of another two-string curried function, which finishes through
    /// StringFirstForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCurryStep : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringPairCurryStep(FSharpFunc<string, FSharpFunc<string, string>> Inner)
      {
        this.Inner = Inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = Inner.Invoke(arg10);
        return new StringFirstForwarder(clo2);
      }
    }

    /// <summary>
    /// Last stage of the four-argument int -&gt; long -&gt; string -&gt; long -&gt; string chain.
    /// The final long goes to the inner function, which produces the string.
    /// </summary>
    [Serializable]
    internal sealed class LongToStringForwarder : FSharpFunc<long, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, string> Inner;

      [DebuggerNonUserCode]
      internal LongToStringForwarder(FSharpFunc<long, string> Inner)
      {
        this.Inner = Inner;
      }

      public override string Invoke(long arg40)
      {
        return Inner.Invoke(arg40);
      }
    }

    /// <summary>
    /// Third stage of the four-argument chain. It applies the string and wraps the partial function
    /// in LongToStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringLongCurryStep : FSharpFunc<string, FSharpFunc<long, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<long, string>> Inner;

      [DebuggerNonUserCode]
      internal StringLongCurryStep(FSharpFunc<string, FSharpFunc<long, string>> Inner)
      {
        this.Inner = Inner;
      }

      public override FSharpFunc<long, string> Invoke(string arg30)
      {
        FSharpFunc<long, string> clo4 = Inner.Invoke(arg30);
        return new LongToStringForwarder(clo4);
      }
    }

    /// <summary>
    /// Second stage of the four-argument chain. It applies the first long and wraps the partial
    /// function in StringLongCurryStep.
    /// </summary>
    [Serializable]
    internal sealed class LongStringLongCurryStep : FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> Inner;

      [DebuggerNonUserCode]
      internal LongStringLongCurryStep(FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> Inner)
      {
        this.Inner = Inner;
      }

      public override FSharpFunc<string, FSharpFunc<long, string>> Invoke(long arg20)
      {
        FSharpFunc<string, FSharpFunc<long, string>> clo3 = Inner.Invoke(arg20);
        return new StringLongCurryStep(clo3);
      }
    }

    /// <summary>
    /// Entry stage of the four-argument chain. The argument passes through
    /// IntLongStringLongCurryStep, then LongStringLongCurryStep, then StringLongCurryStep, then
    /// LongToStringForwarder, with one argument applied at each stage.
    /// </summary>
    [Serializable]
    internal sealed class IntLongStringLongCurryStep : FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>> Inner;

      [DebuggerNonUserCode]
      internal IntLongStringLongCurryStep(FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>> Inner)
      {
        this.Inner = Inner;
      }

      public override FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> Invoke(int arg10)
      {
        FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> clo2 = Inner.Invoke(arg10);
        return new LongStringLongCurryStep(clo2);
      }
    }

    /// <summary>
    /// Pairs each plant program with a new PlantMachine built for it and the captured run id.
    /// </summary>
    [Serializable]
    internal sealed class PlantMachineRunPairer : FSharpFunc<PlantProgram, Tuple<PlantProgram, PlantIrRuntime.PlantMachine>>
    {
      /// <summary>
      /// Run id given to every machine this pairer creates, so all machines from one pairer share
      /// it.
      /// </summary>
      public string runId;

      [DebuggerNonUserCode]
      internal PlantMachineRunPairer(string runId)
      {
        this.runId = runId;
      }

      public override Tuple<PlantProgram, PlantIrRuntime.PlantMachine> Invoke(PlantProgram p)
      {
        // A new machine is constructed on every call. Mapping the same program twice therefore
        // gives two distinct machines.
        return new Tuple<PlantProgram, PlantIrRuntime.PlantMachine>(p, new PlantIrRuntime.PlantMachine(p, runId));
      }
    }

    /// <summary>
    /// Selects PLC variable specs that act as command inputs for the given entry work.
    /// </summary>
    [Serializable]
    internal sealed class CommandInputVarMatcher : FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
      public IrWork entryWork;

      [DebuggerNonUserCode]
      internal CommandInputVarMatcher(IrWork entryWork)
      {
        this.entryWork = entryWork;
      }

      public override bool Invoke(TypedPlcIr.PlcVarSpec v)
      {
        // The role check is an exact, case-sensitive comparison, so any other role, including
        // other casing of the same text, gives false before the ownership tests run.
        bool arg0_ = string.Equals(v.Role, "COMMAND_INPUT");
        if (arg0_)
        {
          string arg00_ = v.OwnerWorkId;
          // Ownership matches either by owner work id or, failing that, by source name against the
          // work's qualified id. For example, owner "W2" against entry id "W1" still gives true
          // when SourceName equals QualifiedId.
          if (string.Equals(arg00_, entryWork.Id))
          {
            return true;
          }
          else
          {
            string arg01_ = v.SourceName;
            string arg00_34 = entryWork.QualifiedId;
            // Static string.Equals accepts null on either side. Two nulls compare equal, so a null
            // SourceName matches a null QualifiedId.
            return string.Equals(arg01_, arg00_34);
          }
        }
        else
        {
          return false;
        }
      }
    }

    [Serializable]
    internal sealed partial class FinishSlotMatcher : FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
      /// <summary>
      /// Terminal work captured at construction, against which this matcher's PlcVarSpec values are
      /// judged.
      /// </summary>
      public IrWork terminalWork;

      [DebuggerNonUserCode]
      internal FinishSlotMatcher(IrWork terminalWork)
      {
        this.terminalWork = terminalWork;
      }
    }
  }
}
