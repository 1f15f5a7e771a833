/*
 * Shared F# function listing an edge group's target work ids in target order. ComputeReachable
 * collects these over every outgoing edge of a work, so a target reached by two edges appears
 * twice until the seen set filters it out.
 */
using System;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class EdgeTargetRefs : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
      internal static readonly EdgeTargetRefs Instance = new EdgeTargetRefs();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EdgeTargetRefs()
      {
      }

      public override FSharpList<string> Invoke(IrEdgeGroup edge)
      {
        return ListModule.Map<EndpointItem, string>(EndpointRef.Instance, edge.Targets);
      }
    }
  }
}
