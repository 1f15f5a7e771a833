/*
 * Shared stateless F# function projecting an IR work to its plain Id rather than its QualifiedId;
 * the plain Id is what indexes kernel.works elsewhere in this class.
 */
using System;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class WorkIdOf : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, string>
    {
      internal static readonly WorkIdOf Instance = new WorkIdOf();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkIdOf()
      {
      }

      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
  }
}
