/*
 * Small function objects for the PLC program generator: filters and selectors over variable specs,
 * works and diagnostics, a bounded node-id counter, per-instruction graph and ladder-projection
 * stages, JSON converters, a network label formatter, and the PreparedProgram result holder.
 * Per-instruction data moves as a triple of instruction, nodes and wires. InstructionGraphBuilder
 * produces that triple. InstructionIdsSelector and LadderProjector consume it, and
 * ProjectionDropOrigins reduces the projection's four-part result back to the same triple shape.
 * The only shared mutable state is the integer cell behind NodeIdGenerator, which both graph
 * stages read through the nextId function they are given.
 */
namespace Melronor.Codegen
{
  using System;
  using System.Collections.Generic;
  using System.Text.Json.Nodes;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  public static partial class PlcProgram
  {
    internal sealed partial class TailExtensionFilter : FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
      /// <summary>
      /// Keeps only TAIL_STATE variables whose display label ends with the exact suffix below; any
      /// other role yields false without looking at the label.
      /// </summary>
      public override bool Invoke(TypedPlcIr.PlcVarSpec v)
      {
        if (string.Equals(v.role2, @"TAIL_STATE"))
          {
            // Ordinal comparison, so the suffix must match character for character, including the
            // middle dot and the spaces; culture and case rules play no part.
            return v.displayLabel.EndsWith(@" · 완료 후 연장출력 활성", System.StringComparison.Ordinal);
          }
        else
          {
            return false;
          }
      }
      /// <summary>
      /// The predicate holds no state, so one shared instance serves every caller.
      /// </summary>
      internal static readonly FSharpFunc<TypedPlcIr.PlcVarSpec, bool> Instance = new TailExtensionFilter();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class CommandInputAccumulator : OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpMap<string, string>, TypedPlcIr.PlcVarSpec, global::Microsoft.FSharp.Collections.FSharpMap<string, string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal CommandInputAccumulator()
      {
      }
      /// <summary>
      /// Folding step that maps an owning work id to the name of its COMMAND_INPUT variable.
      /// Because existing keys are never replaced, the first matching spec seen for a work wins.
      /// For example, folding specs A and then B, both with owner "W1", gives {"W1" -&gt; A.name}.
      /// </summary>
      public override global::Microsoft.FSharp.Collections.FSharpMap<string, string> Invoke(global::Microsoft.FSharp.Collections.FSharpMap<string, string> acc, TypedPlcIr.PlcVarSpec v)
      {
        // Specs with a null or empty owner id are skipped, as are owners already in the map; role2
        // is compared ordinally and case-sensitively.
        if (string.Equals(v.role2, @"COMMAND_INPUT") && (!string.IsNullOrEmpty(v.ownerWorkId) && !acc.ContainsKey(v.ownerWorkId)))
          {
            string item = v.ownerWorkId;
            string v2 = v.name;
            // FSharpMap is immutable, so Add returns a new map and leaves the incoming accumulator
            // unchanged.
            return acc.Add(item, v2);
          }
        else
          {
            // Non-matching specs pass the accumulator through untouched, so an empty input list
            // leaves the seed map as it is.
            return acc;
          }
      }
      internal static readonly OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpMap<string, string>, TypedPlcIr.PlcVarSpec, global::Microsoft.FSharp.Collections.FSharpMap<string, string>> Instance = new CommandInputAccumulator();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class ValueSelector : FSharpFunc<TypedPlcIr.PlcVarSpec, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ValueSelector()
      {
      }
      /// <summary>
      /// Projects a spec to its name, used by ValuesByNameMapper.
      /// </summary>
      public override string Invoke(TypedPlcIr.PlcVarSpec v)
      {
        return v.name;
      }
      internal static readonly FSharpFunc<TypedPlcIr.PlcVarSpec, string> Instance = new ValueSelector();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class ValuesByNameMapper : FSharpFunc<Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<TypedPlcIr.PlcVarSpec>>, Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<string>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ValuesByNameMapper()
      {
      }
      /// <summary>
      /// Turns a (key, specs) group into (key, names), keeping the key and the list order. An empty
      /// group gives an empty name list.
      /// </summary>
      public override Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<string>> Invoke(Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<TypedPlcIr.PlcVarSpec>> tupledArg)
      {
        string item = tupledArg.Item1;
        global::Microsoft.FSharp.Collections.FSharpList<TypedPlcIr.PlcVarSpec> item2 = tupledArg.Item2;
        return new Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<string>>(item, global::Microsoft.FSharp.Collections.ListModule.Map<TypedPlcIr.PlcVarSpec, string>(PlcProgram.ValueSelector.Instance, item2));
      }
      internal static readonly FSharpFunc<Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<TypedPlcIr.PlcVarSpec>>, Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<string>>> Instance = new ValuesByNameMapper();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class TagNameSelector : FSharpFunc<TypedPlcIr.PlcVarSpec, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal TagNameSelector()
      {
      }
      /// <summary>
      /// Projects a spec to sourceName rather than name. This is the field WorkInputFilter requires
      /// to be non-empty.
      /// </summary>
      public override string Invoke(TypedPlcIr.PlcVarSpec v)
      {
        return v.sourceName;
      }
      internal static readonly FSharpFunc<TypedPlcIr.PlcVarSpec, string> Instance = new TagNameSelector();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class WorkInputFilter : FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal WorkInputFilter()
      {
      }
      public override bool Invoke(TypedPlcIr.PlcVarSpec v)
      {
        // Both checks are exact, case-sensitive string matches; a WORK_INPUT spec whose direction
        // is not the lowercase "input" is rejected.
        if (string.Equals(v.direction, @"input") && string.Equals(v.role2, @"WORK_INPUT"))
          {
            // Even a matching input is dropped when sourceName is null or empty, so later
            // selection by sourceName never sees a blank value.
            return !string.IsNullOrEmpty(v.sourceName);
          }
        else
          {
            return false;
          }
      }
      internal static readonly FSharpFunc<TypedPlcIr.PlcVarSpec, bool> Instance = new WorkInputFilter();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class ExitLedgerFilter : FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ExitLedgerFilter()
      {
      }
      public override bool Invoke(TypedPlcIr.PlcVarSpec v)
      {
        // Selects specs whose role2 is exactly EXIT_LEDGER; direction and names are not checked.
        return string.Equals(v.role2, @"EXIT_LEDGER");
      }
      internal static readonly FSharpFunc<TypedPlcIr.PlcVarSpec, bool> Instance = new ExitLedgerFilter();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class OriginWorkFilter : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal OriginWorkFilter()
      {
      }
      public override bool Invoke(Melronor.Ir.IrWork w)
      {
        // Keeps only works whose IsOriginWork flag is set.
        return w.IsOriginWork;
      }
      internal static readonly FSharpFunc<Melronor.Ir.IrWork, bool> Instance = new OriginWorkFilter();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class ErrorDiagnosticFilter : FSharpFunc<Melronor.Core.Diagnostic, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ErrorDiagnosticFilter()
      {
      }
      public override bool Invoke(Melronor.Core.Diagnostic d)
      {
        // Matches only the exact lowercase severity "error"; other spellings or casings do not
        // count as errors here.
        return string.Equals(d.Severity, @"error");
      }
      internal static readonly FSharpFunc<Melronor.Core.Diagnostic, bool> Instance = new ErrorDiagnosticFilter();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class NodeIdGenerator : FSharpFunc<Unit, int>
    {
      /// <summary>
      /// Reference cell shared with whoever created it, so every holder of this generator advances
      /// the same counter.
      /// </summary>
      public FSharpRef<int> localId;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal NodeIdGenerator(FSharpRef<int> localId)
      {
        this.localId = localId;
      }
      /// <summary>
      /// Returns the next node id by pre-incrementing the shared cell. If the cell starts at 0,
      /// successive calls return 1, 2, 3, and so on.
      /// </summary>
      public override int Invoke(Unit unitVar0)
      {
        int contents = localId.contents;
        // The check runs before the increment. A cell already at 4,194,304 triggers
        // ThrowUnsupported with the budget message, so 4,194,304 is the highest id that passes the
        // check.
        if (contents >= 4194304)
          {
            PlcProgram.ThrowUnsupported<Unit>(@"PLC program exceeds the 4,194,304 combined executable/projection graphic object budget");
          }
        // The increment changes the shared cell, so id order follows the order in which graph and
        // projection stages call this function.
        localId.contents = localId.contents + 1;
        return localId.contents;
      }
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class MaxOfPair : OptimizedClosures.FSharpFunc<int, int, int>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal MaxOfPair()
      {
      }
      /// <summary>
      /// Returns the larger of two ints. On a tie e1 is returned, which is the same value: (3, 7)
      /// gives 7 and (5, 5) gives 5.
      /// </summary>
      public override int Invoke(int e1, int e2)
      {
        if (e1 < e2)
          {
            return e2;
          }
        else
          {
            return e1;
          }
      }
      internal static readonly OptimizedClosures.FSharpFunc<int,int,int> Instance = new MaxOfPair();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class MeasureViewOutputX : FSharpFunc<Instruction, int>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal MeasureViewOutputX()
      {
      }
      /// <summary>
      /// Adapter so measureViewOutputX can be passed as a function value, for example to a map
      /// followed by a MaxOfPair fold.
      /// </summary>
      public override int Invoke(PlcProgram.Instruction op)
      {
        return PlcProgram.measureViewOutputX(op);
      }
      internal static readonly FSharpFunc<Instruction, int> Instance = new MeasureViewOutputX();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class ProgramKindLabel : FSharpFunc<Instruction, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ProgramKindLabel()
      {
      }
      /// <summary>
      /// Ignores the instruction and labels every instruction with the constant PROGRAM.
      /// </summary>
      public override string Invoke(PlcProgram.Instruction _arg1)
      {
        return @"PROGRAM";
      }
      internal static readonly FSharpFunc<Instruction, string> Instance = new ProgramKindLabel();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class InstructionGraphBuilder : FSharpFunc<Instruction, Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node>, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire>>>
    {
      /// <summary>
      /// Id source passed into graph for each instruction. When it is the same generator used by
      /// LadderProjector, the graph ids and the projection ids come from one sequence and count
      /// against one budget.
      /// </summary>
      public FSharpFunc<Unit, int> nextId;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal InstructionGraphBuilder(FSharpFunc<Unit, int> nextId)
      {
        this.nextId = nextId;
      }
      /// <summary>
      /// Builds the node/wire graph for one instruction and returns it alongside that instruction.
      /// This produces the triple that InstructionIdsSelector, LadderProjector and
      /// ProjectionDropOrigins expect.
      /// </summary>
      public override Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node>, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire>> Invoke(PlcProgram.Instruction op)
      {
        // Every call draws fresh ids from nextId, so mapping the same instruction twice yields
        // different node ids.
        Tuple<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node>, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire>> tuple = PlcProgram.graph(nextId, op);
        return new Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node>, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire>>(op, tuple.Item1, tuple.Item2);
      }
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class NodeIdSelector3 : FSharpFunc<Node, int>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal NodeIdSelector3()
      {
      }
      public override int Invoke(PlcProgram.Node n)
      {
        return n.nodeId;
      }
      internal static readonly FSharpFunc<Node, int> Instance = new NodeIdSelector3();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class InstructionIdsSelector : FSharpFunc<Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>>, Tuple<int, global::Microsoft.FSharp.Collections.FSharpList<int>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal InstructionIdsSelector()
      {
      }
      /// <summary>
      /// Reduces a graph triple to (instructionIndex, node ids in list order); the wires are not
      /// used.
      /// </summary>
      public override Tuple<int, global::Microsoft.FSharp.Collections.FSharpList<int>> Invoke(Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>> tupledArg)
      {
        PlcProgram.Instruction item = tupledArg.Item1;
        global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node> item2 = tupledArg.Item2;
        global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire> item3 = tupledArg.Item3;
        return new Tuple<int, global::Microsoft.FSharp.Collections.FSharpList<int>>(item.instructionIndex, global::Microsoft.FSharp.Collections.ListModule.Map<PlcProgram.Node, int>(PlcProgram.NodeIdSelector3.Instance, item2));
      }
      internal static readonly FSharpFunc<Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>>, Tuple<int, global::Microsoft.FSharp.Collections.FSharpList<int>>> Instance = new InstructionIdsSelector();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class LadderProjector : FSharpFunc<Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>>, Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>, global::Microsoft.FSharp.Collections.FSharpMap<int, PlcProgram.ViewOrigin>>>
    {
      /// <summary>
      /// Id source handed to ladderProjection so the projection's new nodes get ids from the
      /// caller's sequence.
      /// </summary>
      public FSharpFunc<Unit, int> nextId;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal LadderProjector(FSharpFunc<Unit, int> nextId)
      {
        this.nextId = nextId;
      }
      /// <summary>
      /// Runs ladderProjection on one instruction's graph and returns the instruction unchanged,
      /// together with the projected nodes, projected wires and a map from int keys to ViewOrigin.
      /// </summary>
      public override Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>, global::Microsoft.FSharp.Collections.FSharpMap<int, PlcProgram.ViewOrigin>> Invoke(Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>> tupledArg)
      {
        PlcProgram.Instruction item = tupledArg.Item1;
        global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node> item2 = tupledArg.Item2;
        global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire> item3 = tupledArg.Item3;
        // The original nodes and wires are inputs only; the returned nodes and wires are whatever
        // ladderProjection produced.
        Tuple<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node>, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire>, global::Microsoft.FSharp.Collections.FSharpMap<int, PlcProgram.ViewOrigin>> tuple = PlcProgram.ladderProjection(nextId, item, item2, item3);
        return new Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node>, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire>, global::Microsoft.FSharp.Collections.FSharpMap<int, PlcProgram.ViewOrigin>>(item, tuple.Item1, tuple.Item2, tuple.Item3);
      }
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class ProgramLabel : FSharpFunc<Instruction, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ProgramLabel()
      {
      }
      /// <summary>
      /// Same constant PROGRAM label as ProgramKindLabel, for a different call site.
      /// </summary>
      public override string Invoke(PlcProgram.Instruction _arg4)
      {
        return @"PROGRAM";
      }
      internal static readonly FSharpFunc<Instruction, string> Instance = new ProgramLabel();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class ProjectionDropOrigins : FSharpFunc<Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>, global::Microsoft.FSharp.Collections.FSharpMap<int, PlcProgram.ViewOrigin>>, Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ProjectionDropOrigins()
      {
      }
      /// <summary>
      /// Discards the ViewOrigin map from a projection result. The remaining triple has the same
      /// shape as InstructionGraphBuilder's output, so later steps can treat graph and projection
      /// results alike.
      /// </summary>
      public override Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>> Invoke(Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>, global::Microsoft.FSharp.Collections.FSharpMap<int, PlcProgram.ViewOrigin>> tupledArg)
      {
        PlcProgram.Instruction item = tupledArg.Item1;
        global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node> item2 = tupledArg.Item2;
        global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire> item3 = tupledArg.Item3;
        global::Microsoft.FSharp.Collections.FSharpMap<int, PlcProgram.ViewOrigin> item4 = tupledArg.Item4;
        return new Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Node>, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Wire>>(item, item2, item3);
      }
      internal static readonly FSharpFunc<Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>, global::Microsoft.FSharp.Collections.FSharpMap<int, PlcProgram.ViewOrigin>>, Tuple<Instruction, global::Microsoft.FSharp.Collections.FSharpList<Node>, global::Microsoft.FSharp.Collections.FSharpList<Wire>>> Instance = new ProjectionDropOrigins();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class WorkIdSelector : FSharpFunc<Melronor.Ir.IrWork, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal WorkIdSelector()
      {
      }
      /// <summary>
      /// Projects a work to its Id.
      /// </summary>
      public override string Invoke(Melronor.Ir.IrWork w)
      {
        return w.Id;
      }
      internal static readonly FSharpFunc<Melronor.Ir.IrWork, string> Instance = new WorkIdSelector();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class NodeJsonConverter : FSharpFunc<Node, JsonNode>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal NodeJsonConverter()
      {
      }
      public override JsonNode Invoke(PlcProgram.Node n)
      {
        // Serializes only the node id as a JSON value; every other node field is left out.
        return PlcProgram.ToJsonNode<int>(n.nodeId);
      }
      internal static readonly FSharpFunc<Node, JsonNode> Instance = new NodeJsonConverter();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class WireJsonConverter : FSharpFunc<Wire, JsonObject>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal WireJsonConverter()
      {
      }
      /// <summary>
      /// Wraps wireJson so it can be passed as a function value.
      /// </summary>
      public override JsonObject Invoke(PlcProgram.Wire wire)
      {
        return PlcProgram.wireJson(wire);
      }
      internal static readonly FSharpFunc<Wire, JsonObject> Instance = new WireJsonConverter();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class SystemInstanceIdSelector : FSharpFunc<Melronor.Ir.IrWork, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal SystemInstanceIdSelector()
      {
      }
      public override string Invoke(Melronor.Ir.IrWork w)
      {
        // Projects a work to its SystemInstanceId.
        return w.SystemInstanceId;
      }
      internal static readonly FSharpFunc<Melronor.Ir.IrWork, string> Instance = new SystemInstanceIdSelector();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class SystemNameSelector : FSharpFunc<Melronor.Ir.IrWork, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal SystemNameSelector()
      {
      }
      public override string Invoke(Melronor.Ir.IrWork w)
      {
        // Projects a work to its SystemName.
        return w.SystemName;
      }
      internal static readonly FSharpFunc<Melronor.Ir.IrWork, string> Instance = new SystemNameSelector();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class FlowNameSelector : FSharpFunc<Melronor.Ir.IrWork, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal FlowNameSelector()
      {
      }
      public override string Invoke(Melronor.Ir.IrWork w)
      {
        return w.FlowName;
      }
      internal static readonly FSharpFunc<Melronor.Ir.IrWork, string> Instance = new FlowNameSelector();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class FlowDisplayNameSelector : FSharpFunc<Melronor.Ir.IrWork, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal FlowDisplayNameSelector()
      {
      }
      public override string Invoke(Melronor.Ir.IrWork w)
      {
        // Returns FlowName, the same field FlowNameSelector reads.
        return w.FlowName;
      }
      internal static readonly FSharpFunc<Melronor.Ir.IrWork, string> Instance = new FlowDisplayNameSelector();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class SourceNameSelector : FSharpFunc<Melronor.Ir.IrWork, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal SourceNameSelector()
      {
      }
      public override string Invoke(Melronor.Ir.IrWork w)
      {
        // Projects a work to its SourceName.
        return w.SourceName;
      }
      internal static readonly FSharpFunc<Melronor.Ir.IrWork, string> Instance = new SourceNameSelector();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class NodeJsonBuilder2 : FSharpFunc<Node, JsonObject>
    {
      /// <summary>
      /// Label map captured once and passed to nodeJson for every node this instance converts.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, string> labels;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal NodeJsonBuilder2(global::Microsoft.FSharp.Collections.FSharpMap<string, string> labels)
      {
        this.labels = labels;
      }
      /// <summary>
      /// Builds a node's JSON object with the captured labels, so all nodes in one pass use the
      /// same map.
      /// </summary>
      public override JsonObject Invoke(PlcProgram.Node node)
      {
        return PlcProgram.nodeJson(this.labels, node);
      }
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class WireJsonBuilder : FSharpFunc<Wire, JsonObject>
    {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal WireJsonBuilder()
      {
      }
      public override JsonObject Invoke(PlcProgram.Wire wire)
      {
        // Same delegation to wireJson as WireJsonConverter.
        return PlcProgram.wireJson(wire);
      }
      internal static readonly FSharpFunc<Wire, JsonObject> Instance = new WireJsonBuilder();
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class PartialStringFunction : FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> innerFunc;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal PartialStringFunction(FSharpFunc<int, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      /// <summary>
      /// Applies the last int and returns the finished string.
      /// </summary>
      public override string Invoke(int arg30)
      {
        return this.innerFunc.Invoke(arg30);
      }
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class PartialStringFunctionFactory : FSharpFunc<int, FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> innerFactory;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal PartialStringFunctionFactory(FSharpFunc<int, FSharpFunc<int, string>> innerFactory)
      {
        this.innerFactory = innerFactory;
      }
      /// <summary>
      /// Applies the second int and wraps the resulting one-argument function.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int arg20)
      {
        FSharpFunc<int, string> rest = this.innerFactory.Invoke(arg20);
        return new PartialStringFunction(rest);
      }
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class PartialFormatFactory : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFactory;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal PartialFormatFactory(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFactory)
      {
        this.innerFactory = innerFactory;
      }
      /// <summary>
      /// Applies the first int to the format function and returns a wrapper that takes the second;
      /// PartialStringFunctionFactory then yields PartialStringFunction for the third.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg10)
      {
        FSharpFunc<int, FSharpFunc<int, string>> rest = this.innerFactory.Invoke(arg10);
        return new PartialStringFunctionFactory(rest);
      }
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.Serializable()]
    internal sealed class NetworkLabelFormatter : FSharpFunc<Instruction, string>
    {
      /// <summary>
      /// Maps an instruction index to a pair of ints printed as the range part of the label.
      /// </summary>
      public Dictionary<int, Tuple<int, int>> spans;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal NetworkLabelFormatter(Dictionary<int, Tuple<int, int>> spans)
      {
        this.spans = spans;
      }
      /// <summary>
      /// Builds a network label from the instruction index and its span. For index 4 with span (10,
      /// 12) the result is "net_4:10-12".
      /// </summary>
      public override string Invoke(PlcProgram.Instruction op)
      {
        // The Dictionary indexer throws KeyNotFoundException when the instruction index has no
        // span, so a span must be registered for every instruction passed in.
        Tuple<int, int> tuple = this.spans[op.instructionIndex];
        int item = tuple.Item1;
        int item2 = tuple.Item2;
        // The format has three %d holes, filled in order with instruction index, span start and
        // span end.
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> format = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>(@"net_%d:%d-%d"));
        // Feeds the three ints through the curried wrapper chain; argument order must match the
        // holes in the format.
        return FSharpFunc<int, int>.InvokeFast<int, string>(new PartialFormatFactory(format), op.instructionIndex, item, item2);
      }
    }

    [global::System.Serializable()]
    public sealed partial class PreparedProgram
    {
      /// <summary>
      /// JSON index object returned as-is by Index.
      /// </summary>
      internal JsonObject index;
      /// <summary>
      /// Byte count reported by RetainedBytes; this class only stores it.
      /// </summary>
      internal long retainedByteCount;
      /// <summary>
      /// Function from a list of ints to a JSON page; the Page property returns the function
      /// itself, so each call to it is left to the caller.
      /// </summary>
      internal FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, JsonObject> pageFactory;
      /// <summary>
      /// Function from a string to a JSON export object, exposed by Export.
      /// </summary>
      internal FSharpFunc<string, JsonObject> exportFactory;

      public JsonObject Index
      {
        get
          {
            return this.index;
          }
      }

      public long RetainedBytes
      {
        get
          {
            return this.retainedByteCount;
          }
      }

      public FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, JsonObject> Page
      {
        get
          {
            return this.pageFactory;
          }
      }

      public FSharpFunc<string, JsonObject> Export
      {
        get
          {
            return this.exportFactory;
          }
      }

      /// <summary>
      /// Stores the four values as given, with no validation or copying; the properties later
      /// return exactly these references.
      /// </summary>
      public PreparedProgram(JsonObject index, long retainedBytes, FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, JsonObject> page, FSharpFunc<string, JsonObject> export)
      {
        this.index = index;
        this.retainedByteCount = retainedBytes;
        this.pageFactory = page;
        this.exportFactory = export;
      }
    }
  }
}
