/*
 * Shared F# function pairing each work with its plain Id. The (Id, work) tuples suit
 * MapModule.OfList for an id-keyed work map, where a repeated Id keeps the later work.
 */
using System;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class WorkById : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
      internal static readonly WorkById Instance = new WorkById();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkById()
      {
      }

      public override Tuple<string, IrWork> Invoke(IrWork w)
      {
        return new Tuple<string, IrWork>(w.Id, w);
      }
    }
  }
}
