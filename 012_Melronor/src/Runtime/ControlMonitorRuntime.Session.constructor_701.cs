/*
 * Predicate over work ids that is true when no edge group in the session's IR leads from the work
 * to a different known work through a non-reset edge. A work whose only outgoing edges are resets
 * or self-loops counts as terminal.
 */
using System;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsTerminalWork : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Session @this;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> byId;

      public override bool Invoke(string id)
      {
        return !ListModule.Exists<IrEdgeGroup>(new EdgeFromToOther(byId, id), this.@this.ir.Edges);
      }
    }
  }
}
