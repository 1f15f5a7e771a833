/*
 * Predicate over scoped IR variables, bound to one scalar binding. It is true for the variable
 * with the same qualified name when that variable has an address or declares writable true in its
 * initial value text.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class MatchesWritableBinding : global::Microsoft.FSharp.Core.FSharpFunc<IrScopedVariable, bool>
    {
      public ScalarBinding binding;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MatchesWritableBinding(ScalarBinding binding)
      {
        this.binding = binding;
      }

      public override bool Invoke(IrScopedVariable v)
      {
        bool flag = string.Equals(v.QualifiedName, binding.QualifiedName, StringComparison.Ordinal);
        if (flag)
        {
          if (v.Declaration.AddressOpt != null)
          {
            return true;
          }
          // A missing initial value is treated as empty text, which never matches. The
          // word-boundary pattern accepts "0 {writable true}" or "writable   true" but not
          // "writable truex".
          return Regex.IsMatch(Operators.DefaultArg<string>(v.Declaration.InitialValueOpt, ""), "\\bwritable\\s+true\\b");
        }
        return false;
      }
    }
  }
}
