/*
 * Shared predicate true when a work's action policy differs from ActionNormal built with a null
 * argument, or its sensing policy differs from SensingNormal built likewise, using F# structural
 * equality. The sensing policy is checked only when the action policy equals that default.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class HasNonDefaultPolicy : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>
    {
      internal static readonly HasNonDefaultPolicy Instance = new HasNonDefaultPolicy();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal HasNonDefaultPolicy()
      {
      }

      public override bool Invoke(IrWork w)
      {
        if (!w.ActionPolicy.Equals(ActionPolicy.NewActionNormal(null), LanguagePrimitives.GenericEqualityComparer))
        {
          return true;
        }
        return !w.SensingPolicy.Equals(SensingPolicy.NewSensingNormal(null), LanguagePrimitives.GenericEqualityComparer);
      }
    }
  }
}
