/*
 * Shared predicate over diagnostics that is true only when Severity is exactly the lowercase text
 * error. "Error", "warning" and a null severity all give false, because the comparison is ordinal.
 */
using System;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsErrorDiagnostic : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.Diagnostic, bool>
    {
      internal static readonly IsErrorDiagnostic Instance = new IsErrorDiagnostic();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsErrorDiagnostic()
      {
      }

      public override bool Invoke(global::Melronor.Core.Diagnostic d)
      {
        return string.Equals(d.Severity, "error", StringComparison.Ordinal);
      }
    }
  }
}
