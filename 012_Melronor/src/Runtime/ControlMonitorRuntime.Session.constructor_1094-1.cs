/*
 * Predicate true when the work an endpoint references is currently in the Finish phase, compared
 * by F# structural equality. Used with ForAll, it lets an edge count as finished only when every
 * source work has finished.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class EndpointFinished : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
    {
      public Session session;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EndpointFinished(Session session)
      {
        this.session = session;
      }

      public override bool Invoke(EndpointItem endpoint)
      {
        return session.kernel.works[endpoint.Ref].phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer);
      }
    }
  }
}
