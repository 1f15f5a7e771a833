/*
 * Second stage of the curried formatter. It holds a function that has already received its first
 * int, and applies the second int to get the final string; for example, the guard-input count 40
 * completes scan:12|guard-input:40.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class InvokeCurried : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> clo2;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal InvokeCurried(FSharpFunc<int, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(int arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }
  }
}
