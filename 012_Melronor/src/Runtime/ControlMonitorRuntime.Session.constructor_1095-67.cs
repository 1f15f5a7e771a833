/*
 * Shared predicate selecting endpoints whose role is ExitRole, tested by F# structural equality on
 * the role value. EdgeFromIdToExit applies it to an edge group's targets to find edges that lead
 * to an exit.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsExitEndpoint : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
    {
      internal static readonly IsExitEndpoint Instance = new IsExitEndpoint();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsExitEndpoint()
      {
      }

      public override bool Invoke(EndpointItem endpoint)
      {
        return endpoint.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer);
      }
    }
  }
}
