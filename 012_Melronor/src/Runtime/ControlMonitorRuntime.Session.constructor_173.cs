/*
 * Shared F# function formatting a diagnostic as its code, one space, then its message; code E01
 * with message bad input becomes "E01 bad input".
 */
using System;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class DiagnosticText : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.Diagnostic, string>
    {
      internal static readonly DiagnosticText Instance = new DiagnosticText();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DiagnosticText()
      {
      }

      public override string Invoke(global::Melronor.Core.Diagnostic d)
      {
        return d.Code + " " + d.Message;
      }
    }
  }
}
