/*
 * Shared predicate true when a work has at least one token operation or, failing that, at least
 * one IO spec. Only a work with both lists empty gives false.
 */
using System;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class HasIoOrTokens : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>
    {
      internal static readonly HasIoOrTokens Instance = new HasIoOrTokens();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal HasIoOrTokens()
      {
      }

      public override bool Invoke(IrWork w)
      {
        if (w.TokenOps.IsEmpty)
        {
          return !w.IoSpecs.IsEmpty;
        }
        return true;
      }
    }
  }
}
