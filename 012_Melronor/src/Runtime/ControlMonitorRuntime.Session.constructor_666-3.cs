/*
 * Predicate true when an endpoint's Ref equals the captured work id, ordinal and case-sensitive.
 * EdgeFromToOther applies it to an edge group's sources to see whether the group leaves that work.
 */
using System;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class EndpointRefMatch : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
    {
      public string id;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EndpointRefMatch(string id)
      {
        this.id = id;
      }

      public override bool Invoke(EndpointItem x)
      {
        return string.Equals(x.Ref, id, StringComparison.Ordinal);
      }
    }
  }
}
