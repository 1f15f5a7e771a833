/*
 * Shared F# function that turns an int into a JSON number node. WorkToJson maps it over a work's
 * call phase codes, so the callPhases array holds the raw codes, not their names.
 */
using System;
using System.Text.Json.Nodes;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IntJsonConverter : global::Microsoft.FSharp.Core.FSharpFunc<int, JsonNode>
    {
      internal static readonly IntJsonConverter Instance = new IntJsonConverter();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntJsonConverter()
      {
      }

      public override JsonNode Invoke(int v)
      {
        return global::System.Text.Json.Nodes.JsonValue.Create(v, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
      }
    }
  }
}
