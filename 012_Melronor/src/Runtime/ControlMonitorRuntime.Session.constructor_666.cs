/*
 * Edge predicate bound to an id-to-work map and a work id. It is true when a non-reset edge group
 * has that work among its sources and at least one target that is a different known work.
 * IsTerminalWork uses it; explicit reset edges and pure self-loops never make it true.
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
    internal sealed class EdgeFromToOther : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> byId;

      public string id;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EdgeFromToOther(global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> byId, string id)
      {
        this.byId = byId;
        this.id = id;
      }

      public override bool Invoke(IrEdgeGroup edge)
      {
        if (!edge.IsExplicitReset && ListModule.Exists<EndpointItem>(new EndpointRefMatch(id), edge.Sources))
        {
          return ListModule.Exists<EndpointItem>(new HasOtherKnownTarget(byId, id), edge.Targets);
        }
        return false;
      }
    }
  }
}
