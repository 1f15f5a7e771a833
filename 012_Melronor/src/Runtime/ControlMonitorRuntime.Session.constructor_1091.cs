/*
 * Predicate true when the work id an edge endpoint references is in the session's reachable set.
 * The set is read from the session at call time, not captured when the predicate is built.
 */
using System;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsReachableEndpoint : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
    {
      public Session session;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsReachableEndpoint(Session session)
      {
        this.session = session;
      }

      public override bool Invoke(EndpointItem endpoint)
      {
        return session.reachable.Contains(endpoint.Ref);
      }
    }
  }
}
