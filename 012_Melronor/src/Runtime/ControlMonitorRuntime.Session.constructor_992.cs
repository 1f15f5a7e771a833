/*
 * Shared F# function wrapping a call interlock's expression text in Some. CallGuardExpressions
 * maps it over a call spec's interlocks and places the results after the when and while slots.
 */
using System;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class CallInterlockExpression : global::Microsoft.FSharp.Core.FSharpFunc<IrInterlockSpec, FSharpOption<string>>
    {
      internal static readonly CallInterlockExpression Instance = new CallInterlockExpression();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CallInterlockExpression()
      {
      }

      public override FSharpOption<string> Invoke(IrInterlockSpec cilk)
      {
        return new FSharpOption<string>(cilk.Expr);
      }
    }
  }
}
