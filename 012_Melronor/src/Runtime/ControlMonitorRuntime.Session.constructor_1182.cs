/*
 * Shared F# function that wraps an int as a JSON number node. WorkToJson applies it to each entry
 * of a work's callTargetExecIdValues to build the callTargetExecIds array.
 */
using System;
using System.Text.Json.Nodes;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IntJsonMapper : global::Microsoft.FSharp.Core.FSharpFunc<int, JsonNode>
    {
      internal static readonly IntJsonMapper Instance = new IntJsonMapper();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntJsonMapper()
      {
      }

      public override JsonNode Invoke(int v)
      {
        return global::System.Text.Json.Nodes.JsonValue.Create(v, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
      }
    }
  }
}
