/*
 * Turns the compiler's IR and simulation records into System.Text.Json nodes, using small
 * stateless F# function objects that F# list operations can take. Each converter subclasses
 * FSharpFunc and exposes one shared Instance. Most converters build an F# list of (key, JsonNode)
 * pairs and pass it to SilsIrCompiler.record, and nested lists go through ListModule.Map and
 * SilsIrCompiler.array. Converters are chained: WorkCallsToJson maps CallSpecToJson, which maps
 * InterlockSpecToJson; EdgeGroupToJson uses the endpoint pair functions; CallPlanToJson uses
 * InputTestToJson and OutputWriteToJson. The rest are filters or key selectors on plant programs
 * and product bindings.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Ir
{
  public static partial class SilsIrCompiler
  {
    internal sealed partial class InterlockSpecToJson : FSharpFunc<IrInterlockSpec, JsonObject>
    {
      /// <summary>
      /// Builds a three-key object with expr, sourceExpr and reason. The reason is serialized as
      /// the FSharpOption itself, not its inner string, so how a missing reason looks in the output
      /// depends on how the serializer handles an F# option under default options.
      /// </summary>
      public override JsonObject Invoke(IrInterlockSpec i)
      {
        return SilsIrCompiler.@record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("expr", JsonSerializer.SerializeToNode<string>(i.Expr, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sourceExpr", JsonSerializer.SerializeToNode<string>(i.SourceExpr, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("reason", JsonSerializer.SerializeToNode<FSharpOption<string>>(i.ReasonOpt, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Empty))));
      }

      /// <summary>
      /// The closure has no fields, so CallSpecToJson can reuse this one instance for every
      /// interlock of every call instead of allocating a converter each time.
      /// </summary>
      internal static readonly SilsIrCompiler.InterlockSpecToJson Instance = new SilsIrCompiler.InterlockSpecToJson();
    }

    /// <summary>
    /// Converts one call binding of a work into a JSON object. WorkCallsToJson applies it to each
    /// entry of a work's CallBindings.
    /// </summary>
    [Serializable]
    internal sealed class CallSpecToJson : FSharpFunc<IrCallSpec, JsonObject>
    {
      [DebuggerNonUserCode]
      internal CallSpecToJson()
      {
      }

      /// <summary>
      /// Emits thirteen keys in this order: id, caller, target, system, rawTarget, index,
      /// predecessors, observe, when, while, interlocks, reuseCompleted, unsupported. Predecessors
      /// and unsupported reasons are string lists handed straight to the serializer. Interlocks are
      /// converted one by one through InterlockSpecToJson and wrapped by array. A call with two
      /// interlocks therefore gets an "interlocks" entry holding two three-key objects, and a call
      /// with none gets array of an empty list.
      /// </summary>
      public override JsonObject Invoke(IrCallSpec c)
      {
        // The when and while values here are already optional strings and are passed through as
        // they are, unlike CallPlanToJson, which must first render its expressions to text.
        return SilsIrCompiler.@record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", JsonSerializer.SerializeToNode<string>(c.CallId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("caller", JsonSerializer.SerializeToNode<string>(c.CallerWorkId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("target", JsonSerializer.SerializeToNode<string>(c.TargetWorkId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("system", JsonSerializer.SerializeToNode<string>(c.TargetSystemName, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("rawTarget", JsonSerializer.SerializeToNode<string>(c.RawTargetRef, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("index", JsonSerializer.SerializeToNode<int>(c.CallIndex, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("predecessors", JsonSerializer.SerializeToNode<FSharpList<string>>(c.PredecessorCallIds, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("observe", JsonSerializer.SerializeToNode<FSharpOption<string>>(c.ObserveWorkIdOpt, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("when", JsonSerializer.SerializeToNode<FSharpOption<string>>(c.WhenExpr, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("while", JsonSerializer.SerializeToNode<FSharpOption<string>>(c.WhileExpr, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("interlocks", SilsIrCompiler.array<JsonObject>(ListModule.Map<IrInterlockSpec, JsonObject>(SilsIrCompiler.InterlockSpecToJson.Instance, c.Interlocks))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("reuseCompleted", JsonSerializer.SerializeToNode<bool>(c.ReuseCompleted, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("unsupported", JsonSerializer.SerializeToNode<FSharpList<string>>(c.ExecutionUnsupportedReasons, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Empty))))))))))))));
      }

      internal static readonly SilsIrCompiler.CallSpecToJson Instance = new SilsIrCompiler.CallSpecToJson();
    }

    /// <summary>
    /// Returns an F# list, not a JSON array, so the caller chooses how the calls of several works
    /// are combined or wrapped.
    /// </summary>
    [Serializable]
    internal sealed class WorkCallsToJson : FSharpFunc<IrWork, FSharpList<JsonObject>>
    {
      [DebuggerNonUserCode]
      internal WorkCallsToJson()
      {
      }

      /// <summary>
      /// Yields one JSON object per call of the work, in the order of w.CallBindings. A work with no calls
      /// gives an empty list.
      /// </summary>
      public override FSharpList<JsonObject> Invoke(IrWork w)
      {
        return ListModule.Map<IrCallSpec, JsonObject>(SilsIrCompiler.CallSpecToJson.Instance, w.CallBindings);
      }

      internal static readonly SilsIrCompiler.WorkCallsToJson Instance = new SilsIrCompiler.WorkCallsToJson();
    }

    /// <summary>
    /// Used by EdgeGroupToJson for an edge's sources. The role goes through ToString, so the JSON
    /// holds the role's text form rather than the role value.
    /// </summary>
    [Serializable]
    internal sealed class SourceEndpointToPair : FSharpFunc<EndpointItem, Tuple<string, string>>
    {
      [DebuggerNonUserCode]
      internal SourceEndpointToPair()
      {
      }

      /// <summary>An endpoint as (reference, role).</summary>
      public override Tuple<string, string> Invoke(EndpointItem endpoint) => new Tuple<string, string>(endpoint.Ref, endpoint.Role.ToString());

      internal static readonly SilsIrCompiler.SourceEndpointToPair Instance = new SilsIrCompiler.SourceEndpointToPair();
    }

    /// <summary>
    /// Has the same body as SourceEndpointToPair and is applied to an edge's targets. A change to
    /// one pair format must also be made in the other, or sources and targets will be written in
    /// different shapes.
    /// </summary>
    [Serializable]
    internal sealed class TargetEndpointToPair : FSharpFunc<EndpointItem, Tuple<string, string>>
    {
      [DebuggerNonUserCode]
      internal TargetEndpointToPair()
      {
      }

      /// <summary>An endpoint as (reference, role).</summary>
      public override Tuple<string, string> Invoke(EndpointItem endpoint) => new Tuple<string, string>(endpoint.Ref, endpoint.Role.ToString());

      internal static readonly SilsIrCompiler.TargetEndpointToPair Instance = new SilsIrCompiler.TargetEndpointToPair();
    }

    [Serializable]
    internal sealed class EdgeGroupToJson : FSharpFunc<IrEdgeGroup, JsonObject>
    {
      [DebuggerNonUserCode]
      internal EdgeGroupToJson()
      {
      }

      /// <summary>
      /// Emits ten keys: uid, index, priority, op, isReset, isTransfer, isExplicitReset,
      /// isSelfCycle, sources, targets. The operator is written through its Symbol. Sources and
      /// targets are lists of Tuple&lt;string,string&gt; given straight to System.Text.Json. That
      /// serializer writes a tuple's public Item1 and Item2 properties, so an endpoint with Ref "A"
      /// and a role whose ToString is "R" becomes {"Item1":"A","Item2":"R"}.
      /// </summary>
      public override JsonObject Invoke(IrEdgeGroup e)
      {
        return SilsIrCompiler.@record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("uid", JsonSerializer.SerializeToNode<string>(e.Uid, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("index", JsonSerializer.SerializeToNode<int>(e.EdgeIndex, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("priority", JsonSerializer.SerializeToNode<int>(e.PriorityRank, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("op", JsonSerializer.SerializeToNode<string>(e.Op.Symbol, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("isReset", JsonSerializer.SerializeToNode<bool>(e.IsReset, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("isTransfer", JsonSerializer.SerializeToNode<bool>(e.IsTransfer, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("isExplicitReset", JsonSerializer.SerializeToNode<bool>(e.IsExplicitReset, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("isSelfCycle", JsonSerializer.SerializeToNode<bool>(e.IsSelfCycle, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sources", JsonSerializer.SerializeToNode<FSharpList<Tuple<string, string>>>(ListModule.Map<EndpointItem, Tuple<string, string>>(SilsIrCompiler.SourceEndpointToPair.Instance, e.Sources), (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("targets", JsonSerializer.SerializeToNode<FSharpList<Tuple<string, string>>>(ListModule.Map<EndpointItem, Tuple<string, string>>(SilsIrCompiler.TargetEndpointToPair.Instance, e.Targets), (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Empty)))))))))));
      }

      internal static readonly SilsIrCompiler.EdgeGroupToJson Instance = new SilsIrCompiler.EdgeGroupToJson();
    }

    [Serializable]
    internal sealed class MutexToTuple : FSharpFunc<IrMutex, Tuple<string, string, string>>
    {
      [DebuggerNonUserCode]
      internal MutexToTuple()
      {
      }

      /// <summary>
      /// Flattens a mutex to its id and the two sides it joins, in that order. Whoever consumes the
      /// triple relies on Item1, Item2 and Item3 holding Scope, Left and Right.
      /// </summary>
      public override Tuple<string, string, string> Invoke(IrMutex m)
      {
        return new Tuple<string, string, string>(m.Scope, m.Left, m.Right);
      }

      internal static readonly SilsIrCompiler.MutexToTuple Instance = new SilsIrCompiler.MutexToTuple();
    }

    [Serializable]
    internal sealed class HasProgram : FSharpFunc<PlantProgram, bool>
    {
      [DebuggerNonUserCode]
      internal HasProgram()
      {
      }

      /// <summary>
      /// Predicate for keeping only plant programs whose feature projection is set. Entries
      /// without features fail it.
      /// </summary>
      public override bool Invoke(PlantProgram p)
      {
        // Only a null Features fails. Any non-null value passes, whatever it contains.
        return p.Features != null;
      }

      internal static readonly SilsIrCompiler.HasProgram Instance = new SilsIrCompiler.HasProgram();
    }

    [Serializable]
    internal sealed class SensorSequenceToJson : FSharpFunc<SilsSensorSequence, JsonObject>
    {
      [DebuggerNonUserCode]
      internal SensorSequenceToJson()
      {
      }

      /// <summary>
      /// Copies the four string fields of a sensor sequence unchanged under keys that match the
      /// property names, with no lookup or validation.
      /// </summary>
      public override JsonObject Invoke(SilsSensorSequence s)
      {
        return SilsIrCompiler.@record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("instanceId", JsonSerializer.SerializeToNode<string>(s.InstanceId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("runOutput", JsonSerializer.SerializeToNode<string>(s.RunOutput, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("slowInput", JsonSerializer.SerializeToNode<string>(s.SlowInput, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("targetInput", JsonSerializer.SerializeToNode<string>(s.TargetInput, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Empty)))));
      }

      internal static readonly SilsIrCompiler.SensorSequenceToJson Instance = new SilsIrCompiler.SensorSequenceToJson();
    }

    [Serializable]
    internal sealed class PlantProgramToJson : FSharpFunc<PlantProgram, JsonObject>
    {
      [DebuggerNonUserCode]
      internal PlantProgramToJson()
      {
      }

      /// <summary>
      /// Writes the instance id and three hash strings. IrSha256 is written under the key
      /// plantIrSha256, so a search by property name will not find this key in the output.
      /// </summary>
      public override JsonObject Invoke(PlantProgram p)
      {
        return SilsIrCompiler.@record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("instanceId", JsonSerializer.SerializeToNode<string>(p.InstanceId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("modelSha256", JsonSerializer.SerializeToNode<string>(p.ModelSha256, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("instanceSha256", JsonSerializer.SerializeToNode<string>(p.InstanceSha256, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("plantIrSha256", JsonSerializer.SerializeToNode<string>(p.IrSha256, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Empty)))));
      }

      internal static readonly SilsIrCompiler.PlantProgramToJson Instance = new SilsIrCompiler.PlantProgramToJson();
    }

    [Serializable]
    internal sealed class PlantProgramInstanceId : FSharpFunc<PlantProgram, string>
    {
      [DebuggerNonUserCode]
      internal PlantProgramInstanceId()
      {
      }

      /// <summary>
      /// Key selector that returns InstanceId unchanged. Two programs with the same instance id
      /// give the same key, and any grouping or dedup built on it treats them as one.
      /// </summary>
      public override string Invoke(PlantProgram p)
      {
        return p.InstanceId;
      }

      internal static readonly SilsIrCompiler.PlantProgramInstanceId Instance = new SilsIrCompiler.PlantProgramInstanceId();
    }

    [Serializable]
    internal sealed class InputTestToJson : FSharpFunc<SilsInputTest, JsonObject>
    {
      [DebuggerNonUserCode]
      internal InputTestToJson()
      {
      }

      /// <summary>
      /// The value type is rendered by PlantIrCompiler.portTypeText and the predicate by
      /// TypedInput.expressionText, so the JSON carries text and not expression trees.
      /// ListModule.OfArray keeps the array's order, so the keys go to record as channel, type,
      /// predicate.
      /// </summary>
      public override JsonObject Invoke(SilsInputTest i) => SilsIrCompiler.@record(ListModule.OfArray(new[] {
        new Tuple<string, JsonNode>("channel", JsonSerializer.SerializeToNode<string>(i.Channel, (JsonSerializerOptions) null)),
        new Tuple<string, JsonNode>("type", JsonSerializer.SerializeToNode<string>(PlantIrCompiler.portTypeText(i.ValueType), (JsonSerializerOptions) null)),
        new Tuple<string, JsonNode>("predicate", JsonSerializer.SerializeToNode<string>(TypedInput.expressionText(i.Predicate), (JsonSerializerOptions) null)) }));

      internal static readonly SilsIrCompiler.InputTestToJson Instance = new SilsIrCompiler.InputTestToJson();
    }

    [Serializable]
    internal sealed class OutputWriteToJson : FSharpFunc<SilsOutputWrite, JsonObject>
    {
      [DebuggerNonUserCode]
      internal OutputWriteToJson()
      {
      }

      /// <summary>
      /// Follows the same pattern as InputTestToJson, but the third key is expression and holds the
      /// written value's text, not a predicate.
      /// </summary>
      public override JsonObject Invoke(SilsOutputWrite o) => SilsIrCompiler.@record(ListModule.OfArray(new[] {
        new Tuple<string, JsonNode>("channel", JsonSerializer.SerializeToNode<string>(o.Channel, (JsonSerializerOptions) null)),
        new Tuple<string, JsonNode>("type", JsonSerializer.SerializeToNode<string>(PlantIrCompiler.portTypeText(o.ValueType), (JsonSerializerOptions) null)),
        new Tuple<string, JsonNode>("expression", JsonSerializer.SerializeToNode<string>(TypedInput.expressionText(o.Expression), (JsonSerializerOptions) null)) }));

      internal static readonly SilsIrCompiler.OutputWriteToJson Instance = new SilsIrCompiler.OutputWriteToJson();
    }

    [Serializable]
    internal sealed class CallPlanToJson : FSharpFunc<SilsCallPlan, JsonObject>
    {
      [DebuggerNonUserCode]
      internal CallPlanToJson()
      {
      }

      /// <summary>
      /// Emits eight keys: id, caller, target, predecessors, when, while, inputs, outputs. The
      /// first five pairs are built ahead of time and the rest inside the final expression, and the
      /// list order still matches this key order.
      /// </summary>
      public override JsonObject Invoke(SilsCallPlan c)
      {
        Tuple<string, JsonNode> tuple1 = new Tuple<string, JsonNode>("id", JsonSerializer.SerializeToNode<string>(c.Id, (JsonSerializerOptions) null));
        Tuple<string, JsonNode> tuple2 = new Tuple<string, JsonNode>("caller", JsonSerializer.SerializeToNode<string>(c.Caller, (JsonSerializerOptions) null));
        Tuple<string, JsonNode> tuple3 = new Tuple<string, JsonNode>("target", JsonSerializer.SerializeToNode<string>(c.Target, (JsonSerializerOptions) null));
        Tuple<string, JsonNode> tuple4 = new Tuple<string, JsonNode>("predecessors", JsonSerializer.SerializeToNode<FSharpList<string>>(c.Predecessors, (JsonSerializerOptions) null));
        // The condition local is reused. It holds c.When until option1 is built, and only then is
        // it overwritten with c.While, so these two blocks must stay in this order.
        FSharpOption<ScalarExpression> condition = c.When;
        FSharpOption<string> option1;
        // An F# None is a null reference, so this null test tells Some from None. For example, a
        // When of Some e becomes Some of e's rendered text, and a None When stays None and goes to
        // the serializer as null.
        if (condition != null)
        {
          FSharpOption<ScalarExpression> fsharpOption = condition;
          ScalarExpression str = fsharpOption.Value;
          option1 = FSharpOption<string>.Some(TypedInput.expressionText(str));
        }
        else
          option1 = (FSharpOption<string>) null;
        Tuple<string, JsonNode> tuple5 = new Tuple<string, JsonNode>("when", JsonSerializer.SerializeToNode<FSharpOption<string>>(option1, (JsonSerializerOptions) null));
        // The key is kept in a local because its pair is only built in the return expression,
        // after option2 is known.
        string name = "while";
        condition = c.While;
        FSharpOption<string> option2;
        // Same conversion as for When: a Some while-condition becomes Some of its expression text,
        // and a None stays None.
        if (condition != null)
        {
          FSharpOption<ScalarExpression> fsharpOption = condition;
          ScalarExpression str = fsharpOption.Value;
          option2 = FSharpOption<string>.Some(TypedInput.expressionText(str));
        }
        else
          option2 = (FSharpOption<string>) null;
        // Inputs and outputs become nested arrays of objects through their converters. A plan with
        // no inputs or outputs gives array of an empty list.
        return SilsIrCompiler.@record(FSharpList<Tuple<string, JsonNode>>.Cons(tuple1, FSharpList<Tuple<string, JsonNode>>.Cons(tuple2, FSharpList<Tuple<string, JsonNode>>.Cons(tuple3, FSharpList<Tuple<string, JsonNode>>.Cons(tuple4, FSharpList<Tuple<string, JsonNode>>.Cons(tuple5, FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>(name, JsonSerializer.SerializeToNode<FSharpOption<string>>(option2, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("inputs", SilsIrCompiler.array<JsonObject>(ListModule.Map<SilsInputTest, JsonObject>(SilsIrCompiler.InputTestToJson.Instance, c.Inputs))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("outputs", SilsIrCompiler.array<JsonObject>(ListModule.Map<SilsOutputWrite, JsonObject>(SilsIrCompiler.OutputWriteToJson.Instance, c.Outputs))), FSharpList<Tuple<string, JsonNode>>.Empty)))))))));
      }

      internal static readonly SilsIrCompiler.CallPlanToJson Instance = new SilsIrCompiler.CallPlanToJson();
    }

    [Serializable]
    internal sealed class ProductBindingToJson : FSharpFunc<SilsProductBinding, JsonObject>
    {
      [DebuggerNonUserCode]
      internal ProductBindingToJson()
      {
      }

      /// <summary>
      /// Emits seven keys in order: id, instanceId, physicalProductId, productType, rootId,
      /// entryWorkId, terminalWorkId. rootId is the only integer field; the others are strings
      /// copied unchanged.
      /// </summary>
      public override JsonObject Invoke(SilsProductBinding b)
      {
        return SilsIrCompiler.@record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", JsonSerializer.SerializeToNode<string>(b.Id, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("instanceId", JsonSerializer.SerializeToNode<string>(b.InstanceId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("physicalProductId", JsonSerializer.SerializeToNode<string>(b.PhysicalProductId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("productType", JsonSerializer.SerializeToNode<string>(b.ProductType, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("rootId", JsonSerializer.SerializeToNode<int>(b.RootId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("entryWorkId", JsonSerializer.SerializeToNode<string>(b.EntryWorkId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("terminalWorkId", JsonSerializer.SerializeToNode<string>(b.TerminalWorkId, (JsonSerializerOptions) null)), FSharpList<Tuple<string, JsonNode>>.Empty))))))));
      }

      internal static readonly SilsIrCompiler.ProductBindingToJson Instance = new SilsIrCompiler.ProductBindingToJson();
    }

    [Serializable]
    internal sealed class ProductBindingId : FSharpFunc<SilsProductBinding, string>
    {
      [DebuggerNonUserCode]
      internal ProductBindingId()
      {
      }

      /// <summary>
      /// Key selector that returns the binding's Id unchanged, so bindings with equal ids map to
      /// the same key.
      /// </summary>
      public override string Invoke(SilsProductBinding b)
      {
        return b.Id;
      }

      internal static readonly SilsIrCompiler.ProductBindingId Instance = new SilsIrCompiler.ProductBindingId();
    }

    [Serializable]
    internal sealed class HasProgramForProduction : FSharpFunc<PlantProgram, bool>
    {
      [DebuggerNonUserCode]
      internal HasProgramForProduction()
      {
      }

      /// <summary>
      /// Uses the same test as HasProgram: true for any non-null Features. It is a separate class
      /// with its own Instance, so changing one predicate does not change the other.
      /// </summary>
      public override bool Invoke(PlantProgram p)
      {
        return p.Features != null;
      }

      internal static readonly SilsIrCompiler.HasProgramForProduction Instance = new SilsIrCompiler.HasProgramForProduction();
    }

    [Serializable]
    internal sealed partial class ProductionBindingToJson : FSharpFunc<SilsProductionBinding, JsonObject>
    {
      [DebuggerNonUserCode]
      internal ProductionBindingToJson()
      {
      }

      /// <summary>
      /// Delegates the whole conversion to SilsIrCompiler.serializeProductBinding, so the keys and
      /// layout of a production binding are set by that method and not by this class.
      /// </summary>
      public override JsonObject Invoke(SilsProductionBinding p) => SilsIrCompiler.serializeProductBinding(p);
    }
  }
}
