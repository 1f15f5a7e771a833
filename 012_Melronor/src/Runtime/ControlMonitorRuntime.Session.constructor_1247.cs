/*
 * Wraps a failure message into a diagnostic record with the fixed code CONTROL_MONITOR_FAILURE and
 * the text as its message. Session.frame applies it to the session fault, so a faulted session
 * yields exactly one diagnostic and an unfaulted one yields an empty array.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class FailureToJson : global::Microsoft.FSharp.Core.FSharpFunc<string, JsonNode>
    {
      internal static readonly FailureToJson Instance = new FailureToJson();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FailureToJson()
      {
      }

      public override JsonNode Invoke(string text)
      {
        // The text "guard failed" gives {"code":"CONTROL_MONITOR_FAILURE","message":"guard
        // failed"}.
        return ControlMonitorRuntime.@record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("code", (JsonNode)JsonValue.Create("CONTROL_MONITOR_FAILURE", default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("message", (JsonNode)JsonValue.Create(text, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))), FSharpList<Tuple<string, JsonNode>>.Empty)));
      }
    }
  }
}
