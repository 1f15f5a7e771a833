/*
 * Shared F# function that passes a runtime decision to decisionJson. Session.frame maps it over
 * the decisions that pass IsDecisionOutput to build the events array, so those decisions appear
 * there as well as under decisions.
 */
using System;
using System.Text.Json.Nodes;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class DecisionJsonSelector : global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, JsonNode>
    {
      internal static readonly DecisionJsonSelector Instance = new DecisionJsonSelector();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DecisionJsonSelector()
      {
      }

      public override JsonNode Invoke(ControlRuntimeDecision d)
      {
        return ControlMonitorRuntime.decisionJson(d);
      }
    }
  }
}
