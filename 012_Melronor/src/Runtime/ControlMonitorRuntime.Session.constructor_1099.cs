/*
 * Two-argument predicate over (work id, work state) pairs, the shape that F# map filter and exists
 * functions take; the id is ignored. It is true when the phase is Going, or else when
 * tailActiveFlag is set; for example, a Finish state with the flag set gives true.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsGoingOrFlagged : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
    {
      internal static readonly IsGoingOrFlagged Instance = new IsGoingOrFlagged();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsGoingOrFlagged()
      {
      }

      public override bool Invoke(string id, WorkRuntimeState state)
      {
        if (!state.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer))
        {
          return state.tailActiveFlag;
        }
        return true;
      }
    }
  }
}
