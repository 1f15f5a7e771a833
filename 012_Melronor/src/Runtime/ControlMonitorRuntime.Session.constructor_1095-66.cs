/*
 * Predicate true when an endpoint's Ref equals the captured work id exactly, ordinal and
 * case-sensitive. EdgeFromIdToExit uses it to find edge groups that list that work among their
 * sources.
 */
using System;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class EndpointIdMatch : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
    {
      public string id;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EndpointIdMatch(string id)
      {
        this.id = id;
      }

      public override bool Invoke(EndpointItem endpoint)
      {
        return string.Equals(endpoint.Ref, id, StringComparison.Ordinal);
      }
    }
  }
}
