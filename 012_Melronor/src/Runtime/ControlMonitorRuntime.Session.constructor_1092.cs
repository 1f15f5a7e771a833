/*
 * Edge predicate that is true when a non-reset edge group has at least one source endpoint whose
 * work is in the session's reachable set.
 */
using System;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class HasReachableSource : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
    {
      public Session session;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal HasReachableSource(Session session)
      {
        this.session = session;
      }

      public override bool Invoke(IrEdgeGroup edge)
      {
        // Explicit reset edges never count, whatever their sources. An edge with no sources also
        // gives false, because Exists over an empty list is false.
        if (!edge.IsExplicitReset)
        {
          return ListModule.Exists<EndpointItem>(new IsReachableEndpoint(session), edge.Sources);
        }
        return false;
      }
    }
  }
}
