/*
 * Shared predicate that picks out runtime decisions whose reason text is exactly
 * WATCHDOG_EXCEEDED, compared ordinally. A reason with different casing, or a null reason, does
 * not match.
 */
using System;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsWatchdogDecision : global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, bool>
    {
      internal static readonly IsWatchdogDecision Instance = new IsWatchdogDecision();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsWatchdogDecision()
      {
      }

      public override bool Invoke(ControlRuntimeDecision d)
      {
        return string.Equals(d.ReasonText, "WATCHDOG_EXCEEDED", StringComparison.Ordinal);
      }
    }
  }
}
