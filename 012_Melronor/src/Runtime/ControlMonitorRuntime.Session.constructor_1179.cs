/*
 * Renders one IR work as a JSON record for the frame's works array. Static facts (id, qualified
 * id, planned duration, resolved watchdog) come from the IR work. Live facts (phase, execution id,
 * elapsed time, output intent, committed q, token root, and per-call phase codes and target exec
 * ids) come from the kernel state stored under the work's plain Id. Session.frame maps this over
 * all IR works in IR order.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed partial class WorkToJson : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, JsonNode>
    {
      /// <summary>
      /// Session whose kernel supplies the live runtime state; nothing from the session is cached
      /// between calls.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Session @this;

      internal WorkToJson(Session @this) { this.@this = @this; }

      public override JsonNode Invoke(IrWork w)
      {
        // Looked up by plain Id, so a work missing from the kernel map makes this throw instead of
        // emitting a partial record.
        WorkRuntimeState workRuntimeState = this.@this.kernel.works[w.Id];
        // Fields are written in list order into a new object. The phase name comes from two flags:
        // IsReady gives Ready, IsGoing gives Going, and any other phase is written as Finish.
        // callPhases and callTargetExecIds copy the state's int arrays element by element, one
        // entry per call index, as raw numbers; CallSpecToJson reads the same arrays to build
        // per-call records with named phases.
        return ControlMonitorRuntime.@record(
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", (JsonNode)JsonValue.Create(w.Id, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("qualifiedId", (JsonNode)JsonValue.Create(w.QualifiedId, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("phase", (JsonNode)JsonValue.Create(workRuntimeState.phaseValue.IsReady ? "Ready" : (workRuntimeState.phaseValue.IsGoing ? "Going" : "Finish"), default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("execId", (JsonNode)JsonValue.Create(workRuntimeState.execIdValue, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("elapsedMs", (JsonNode)JsonValue.Create(workRuntimeState.elapsedMsValue, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("durationMs", (JsonNode)JsonValue.Create(w.DurationMs, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("watchdogMs", (JsonNode)JsonValue.Create(w.ResolvedWatchdogMs, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("outputIntent", (JsonNode)JsonValue.Create(workRuntimeState.outputIntentFlag, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("qCommitted", (JsonNode)JsonValue.Create(workRuntimeState.qCommittedValue, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("tokenRootId", (JsonNode)JsonValue.Create(workRuntimeState.tokenRootIdValue, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("callPhases", (JsonNode)ControlMonitorRuntime.array(SeqModule.Map<int, JsonNode>(IntJsonConverter.Instance, workRuntimeState.callPhasesValues))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("callTargetExecIds", (JsonNode)ControlMonitorRuntime.array(SeqModule.Map<int, JsonNode>(IntJsonMapper.Instance, workRuntimeState.callTargetExecIdValues))),
          FSharpList<Tuple<string, JsonNode>>.Empty)))))))))))));
      }
    }
  }
}
