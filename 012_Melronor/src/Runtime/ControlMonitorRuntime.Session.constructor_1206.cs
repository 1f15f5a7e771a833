/*
 * Builds the JSON record for one call binding of a caller work by combining the call spec's static
 * ids with the caller's live state. The call's phase code and target execution id are read by call
 * index from per-work arrays, and the phase code is turned into a name.
 */
using System;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed partial class CallSpecToJson : global::Microsoft.FSharp.Core.FSharpFunc<IrCallSpec, JsonNode>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Session @this;

      public IrWork owner;

      internal CallSpecToJson(Session @this, IrWork owner) { this.@this = @this; this.owner = owner; }

      public override JsonNode Invoke(IrCallSpec c)
      {
        // The caller's state is found by plain Id; an owner missing from the kernel map makes this
        // throw.
        WorkRuntimeState workRuntimeState = this.@this.kernel.works[owner.Id];
        // Indices past the end of either array read as 0 instead of throwing. For example,
        // CallIndex 3 with a 2-element phase array gives code 0, shown as Unissued, and a target
        // exec id of 0.
        int num = (c.CallIndex < workRuntimeState.callPhasesValues.Length) ? workRuntimeState.callPhasesValues[c.CallIndex] : 0;
        int num2 = (c.CallIndex < workRuntimeState.callTargetExecIdValues.Length) ? workRuntimeState.callTargetExecIdValues[c.CallIndex] : 0;
        string phaseText;
        // Codes outside 0..8 are folded to 0 before the switch, so 0 and any out-of-range code
        // such as 9 or -1 all end as Unissued; 1 to 8 map to the named phases below.
        switch ((num >= 0 && num <= 8) ? num : 0)
        {
          case 1:
            phaseText = "Running";
            break;
          case 2:
            phaseText = "Succeeded";
            break;
          case 3:
            phaseText = "Pending";
            break;
          case 4:
            phaseText = "Bypassed";
            break;
          case 5:
            phaseText = "Failed";
            break;
          case 6:
            phaseText = "Cancelled";
            break;
          case 7:
            phaseText = "Interrupted";
            break;
          case 8:
            phaseText = "Unsupported";
            break;
          default:
            phaseText = "Unissued";
            break;
        }
        // callerExecId is the caller's current execution id from the kernel, not a value stored on
        // the call spec, so every call of one work reports the same caller exec id in a given
        // frame.
        return ControlMonitorRuntime.@record(
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", (JsonNode)JsonValue.Create(c.CallId, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("callerWorkId", (JsonNode)JsonValue.Create(owner.Id, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("targetWorkId", (JsonNode)JsonValue.Create(c.TargetWorkId, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("phase", (JsonNode)JsonValue.Create(phaseText, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("callerExecId", (JsonNode)JsonValue.Create(workRuntimeState.execIdValue, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("targetExecId", (JsonNode)JsonValue.Create(num2, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Empty)))))));
      }
    }
  }
}
