/*
 * Predicate over work ids that looks each id up in a captured id-to-work map and returns true when
 * that work's SystemKind is ActiveSystem. An id not in the map makes the F# map indexer throw
 * KeyNotFoundException instead of returning false.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsActiveSystemWork : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> byId;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsActiveSystemWork(global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> byId)
      {
        this.byId = byId;
      }

      public override bool Invoke(string id)
      {
        return byId[id].SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
      }
    }
  }
}
