/*
 * Predicate selecting the decisions that become frame events: a TRANSACTION decision whose result
 * is Some true, or any CALL_RESULT decision whatever its result.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsDecisionOutput : global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, bool>
    {
      internal static readonly IsDecisionOutput Instance = new IsDecisionOutput();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsDecisionOutput()
      {
      }

      public override bool Invoke(ControlRuntimeDecision d)
      {
        // A TRANSACTION with result None or Some false is excluded. The option is compared by F#
        // structural equality, and kind names are compared ordinally, so casing must match
        // exactly.
        if (string.Equals(d.KindName, "TRANSACTION", StringComparison.Ordinal) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(d.ResultFlag, FSharpOption<bool>.Some(true)))
        {
          return true;
        }
        return string.Equals(d.KindName, "CALL_RESULT", StringComparison.Ordinal);
      }
    }
  }
}
