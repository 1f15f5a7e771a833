/*
 * Edge predicate that is true when every source work of the edge group is in Finish and the edge
 * has not yet been consumed for the sources' current execution ids.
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
    internal sealed class IsEdgeFinishedUnconsumed : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
    {
      public Session session;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsEdgeFinishedUnconsumed(Session session)
      {
        this.session = session;
      }

      public override bool Invoke(IrEdgeGroup edge)
      {
        // ForAll over an empty source list is true, so for an edge with no sources the result
        // depends only on the consumption check.
        if (ListModule.ForAll<EndpointItem>(new EndpointFinished(session), edge.Sources))
        {
          return !ControlMonitorRuntime.IsEdgeConsumed(session, edge);
        }
        return false;
      }
    }
  }
}
