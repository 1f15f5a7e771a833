/*
 * Shared F# function projecting an endpoint to the work id in its Ref. EdgeTargetRefs maps it over
 * an edge group's targets to list the works that edge leads to.
 */
using System;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class EndpointRef : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, string>
    {
      internal static readonly EndpointRef Instance = new EndpointRef();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EndpointRef()
      {
      }

      public override string Invoke(EndpointItem x)
      {
        return x.Ref;
      }
    }
  }
}
