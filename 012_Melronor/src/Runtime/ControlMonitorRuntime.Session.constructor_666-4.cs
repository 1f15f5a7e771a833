/*
 * Target predicate bound to an id-to-work map and one work id. It is true for an endpoint that
 * references a known work other than that id. A self-loop target, or a target naming no known
 * work, returns false, so such endpoints do not count as leading elsewhere.
 */
using System;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class HasOtherKnownTarget : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> byId;

      public string id;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal HasOtherKnownTarget(global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> byId, string id)
      {
        this.byId = byId;
        this.id = id;
      }

      public override bool Invoke(EndpointItem x)
      {
        bool flag = byId.ContainsKey(x.Ref);
        if (!flag)
        {
          return false;
        }
        return !string.Equals(x.Ref, id, StringComparison.Ordinal);
      }
    }
  }
}
