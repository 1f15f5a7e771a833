/*
 * Adapts Session.preparedVariable into an F# function that turns each scoped variable into its
 * (qualified name, initial scalar value) pair. Writable or addressed variables start as
 * UnmeasuredValue.
 */
using System;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class PrepareVariable : global::Microsoft.FSharp.Core.FSharpFunc<IrScopedVariable, Tuple<string, ScalarValue>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Session @this;

      public override Tuple<string, ScalarValue> Invoke(IrScopedVariable v)
      {
        return this.@this.preparedVariable(v);
      }
    }
  }
}
