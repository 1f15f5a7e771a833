/*
 * Shared stateless F# function mapping an IR work to its plain Id, the key under which kernel work
 * states are looked up elsewhere in this class.
 */
using System;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class WorkIdSelector : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, string>
    {
      internal static readonly WorkIdSelector Instance = new WorkIdSelector();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkIdSelector()
      {
      }

      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
  }
}
