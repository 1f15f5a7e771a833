/*
 * Expands one IR work into a sequence of JSON records, one per call binding, each built by
 * CallSpecToJson with this work as the caller. Session.frame collects these across all works to
 * form the calls array.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed partial class WorkCallsToJson : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, IEnumerable<JsonNode>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Session @this;

      internal WorkCallsToJson(Session @this) { this.@this = @this; }

      public override IEnumerable<JsonNode> Invoke(IrWork owner)
      {
        global::Microsoft.FSharp.Collections.FSharpList<IrCallSpec> callBindings = owner.CallBindings;
        // SeqModule.Map is lazy, so kernel state is read when the sequence is enumerated, which
        // happens when frame passes it to array.
        return SeqModule.Map<IrCallSpec, JsonNode>(new CallSpecToJson(this.@this, owner), callBindings);
      }
    }
  }
}
