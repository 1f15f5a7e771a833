/*
 * Converts one (owner id, work state) entry of the kernel's work map into an output record with
 * the work's output intent flag and committed q value; frame lists these under outputs. The kernel
 * map is an F# map, which enumerates in key order, so outputs appear sorted by owner id and not in
 * IR order.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class WorkStateToJson : global::Microsoft.FSharp.Core.FSharpFunc<Tuple<string, WorkRuntimeState>, JsonNode>
    {
      internal static readonly WorkStateToJson Instance = new WorkStateToJson();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkStateToJson()
      {
      }

      public override JsonNode Invoke(Tuple<string, WorkRuntimeState> tupledArg)
      {
        string ownerId = tupledArg.Item1;
        WorkRuntimeState state = tupledArg.Item2;
        // The q value is written under logicalQ and physicalMeasurement is fixed to false, so a
        // record never claims a measured output. intent mirrors outputIntentFlag directly.
        return ControlMonitorRuntime.@record(
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("ownerId", (JsonNode)JsonValue.Create(ownerId, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("intent", (JsonNode)JsonValue.Create(state.outputIntentFlag, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("logicalQ", (JsonNode)JsonValue.Create(state.qCommittedValue, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("physicalMeasurement", (JsonNode)JsonValue.Create(false, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Empty)))));
      }
    }
  }
}
