/*
 * Edge predicate bound to a session and a work id. It is true when the edge group has that work as
 * a source, has at least one target with the exit role, and has already been consumed.
 */
using System;
using Melronor.Ir;
using Melronor.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class EdgeFromIdToExit : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
    {
      public Session session;

      public string id;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EdgeFromIdToExit(Session session, string id)
      {
        this.session = session;
        this.id = id;
      }

      public override bool Invoke(IrEdgeGroup edge)
      {
        bool flag = ListModule.Exists<EndpointItem>(new EndpointIdMatch(id), edge.Sources);
        if (flag)
        {
          // && short-circuits, so the consumption check, which reads every source's exec id from
          // the kernel, runs only for edges that actually lead to an exit.
          return ListModule.Exists<EndpointItem>(IsExitEndpoint.Instance, edge.Targets) && ControlMonitorRuntime.IsEdgeConsumed(session, edge);
        }
        return false;
      }
    }
  }
}
