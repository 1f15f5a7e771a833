/*
 * Edge predicate that ComputeReachable uses to find the edge groups leaving a given work. It is
 * true when the group is not an explicit reset and some source endpoint references the captured
 * id, so reachability never follows reset edges.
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
    internal sealed class HasSourceRef : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
    {
      public string id;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal HasSourceRef(string id)
      {
        this.id = id;
      }

      public override bool Invoke(IrEdgeGroup edge)
      {
        if (!edge.IsExplicitReset)
        {
          return ListModule.Exists<EndpointItem>(new EndpointRefEquals(id), edge.Sources);
        }
        return false;
      }
    }
  }
}
