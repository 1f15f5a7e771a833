/*
 * Wraps a curried two-int formatting function. Applying the first int returns an InvokeCurried
 * that holds the partly applied result. Session.evaluateFrozen passes the scan index and the
 * decision count to build ids such as scan:12|guard-input:40.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class CurriedFormat : global::Microsoft.FSharp.Core.FSharpFunc<int, FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> clo1;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CurriedFormat(FSharpFunc<int, FSharpFunc<int, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<int, string> Invoke(int arg10)
      {
        FSharpFunc<int, string> clo = this.clo1.Invoke(arg10);
        return new InvokeCurried(clo);
      }
    }
  }
}
