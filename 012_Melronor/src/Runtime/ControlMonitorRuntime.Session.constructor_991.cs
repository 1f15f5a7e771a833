/*
 * Shared F# function wrapping an interlock's expression text in an option. It always builds Some,
 * so evaluateFrozen never takes its None fallback path for an interlock.
 */
using System;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class InterlockExpression : global::Microsoft.FSharp.Core.FSharpFunc<IrInterlockSpec, FSharpOption<string>>
    {
      internal static readonly InterlockExpression Instance = new InterlockExpression();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal InterlockExpression()
      {
      }

      public override FSharpOption<string> Invoke(IrInterlockSpec ilk)
      {
        return new FSharpOption<string>(ilk.Expr);
      }
    }
  }
}
