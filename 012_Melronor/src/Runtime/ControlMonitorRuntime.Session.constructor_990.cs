/*
 * Lists every guard expression slot of a call spec in a fixed order: the when expression, then the
 * while expression, then one entry per interlock in interlock order. Absent when or while
 * expressions stay as None entries, and each interlock contributes Some of its text, so a call
 * with two interlocks gives a four-element list.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class CallGuardExpressions : global::Microsoft.FSharp.Core.FSharpFunc<IrCallSpec, FSharpList<FSharpOption<string>>>
    {
      internal static readonly CallGuardExpressions Instance = new CallGuardExpressions();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CallGuardExpressions()
      {
      }

      public override FSharpList<FSharpOption<string>> Invoke(IrCallSpec cb)
      {
        return ListModule.Append(FSharpList<FSharpOption<string>>.Cons(cb.WhenExpr, FSharpList<FSharpOption<string>>.Cons(cb.WhileExpr, FSharpList<FSharpOption<string>>.Empty)), ListModule.Map<IrInterlockSpec, FSharpOption<string>>(CallInterlockExpression.Instance, cb.Interlocks));
      }
    }
  }
}
