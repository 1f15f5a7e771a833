/*
 * Shared predicate over scalar bindings that accepts those whose category is exactly variable or
 * observe, compared ordinally. Any other category, a different casing such as Variable, or a null
 * category gives false.
 */
using System;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsVariableOrObserved : global::Microsoft.FSharp.Core.FSharpFunc<ScalarBinding, bool>
    {
      internal static readonly IsVariableOrObserved Instance = new IsVariableOrObserved();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsVariableOrObserved()
      {
      }

      public override bool Invoke(ScalarBinding b)
      {
        if (!string.Equals(b.Category, "variable", StringComparison.Ordinal))
        {
          return string.Equals(b.Category, "observe", StringComparison.Ordinal);
        }
        return true;
      }
    }
  }
}
