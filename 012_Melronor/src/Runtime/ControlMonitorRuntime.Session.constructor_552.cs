/*
 * Membership test over a captured id-to-work map. ComputeReachable uses it to drop edge targets
 * that name no known work, so unknown ids never join the reachable set as discovered targets.
 */
using System;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class HasWork : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> byId;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal HasWork(global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> byId)
      {
        this.byId = byId;
      }

      public override bool Invoke(string key)
      {
        return byId.ContainsKey(key);
      }
    }
  }
}
