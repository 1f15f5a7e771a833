/*
 * Shared F# function that renders one runtime decision with decisionJson. Session.frame maps it
 * over the whole stored decision list, unfiltered, to fill the frame's decisions array.
 */
using System;
using System.Text.Json.Nodes;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class DecisionJsonMapper : global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, JsonNode>
    {
      internal static readonly DecisionJsonMapper Instance = new DecisionJsonMapper();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DecisionJsonMapper()
      {
      }

      public override JsonNode Invoke(ControlRuntimeDecision d)
      {
        return ControlMonitorRuntime.decisionJson(d);
      }
    }
  }
}
