/*
 * Shared F# function projecting a work to its list of call specs. Used with ListModule.Collect, it
 * flattens the call bindings of many works into one list, keeping work order and each work's own
 * call order.
 */
using System;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class CallBindingsOf : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, FSharpList<IrCallSpec>>
    {
      internal static readonly CallBindingsOf Instance = new CallBindingsOf();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CallBindingsOf()
      {
      }

      public override FSharpList<IrCallSpec> Invoke(IrWork w)
      {
        return w.CallBindings;
      }
    }
  }
}
