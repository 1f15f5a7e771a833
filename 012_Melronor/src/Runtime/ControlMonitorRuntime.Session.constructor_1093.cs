/*
 * Maps an edge endpoint to the current execution id of the work it references, read from the
 * kernel's work state map. An endpoint naming a work absent from that map makes the map lookup
 * throw.
 */
using System;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class EndpointExecId : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, int>
    {
      public Session session;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EndpointExecId(Session session)
      {
        this.session = session;
      }

      public override int Invoke(EndpointItem endpoint)
      {
        return session.kernel.works[endpoint.Ref].execIdValue;
      }
    }
  }
}
