/*
 * Three-argument F# function that fixes a session and a frozen scalar environment, so the guards
 * of a work can be checked later by passing only the work, a fallback and an optional expression
 * text.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class EvaluateFrozenGuard : OptimizedClosures.FSharpFunc<IrWork, bool, FSharpOption<string>, bool>
    {
      public Session session;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue> env;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EvaluateFrozenGuard(Session session, global::Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue> env)
      {
        this.session = session;
        this.env = env;
      }

      public override bool Invoke(IrWork w, bool fallback, FSharpOption<string> expression)
      {
        // Delegates to Session.evaluateFrozen. That returns the fallback for a missing expression;
        // otherwise it records a guard decision and may throw when evaluation fails.
        return session.evaluateFrozen(env, w, fallback, expression);
      }
    }
  }
}
