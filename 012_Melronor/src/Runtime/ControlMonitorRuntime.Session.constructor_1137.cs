/*
 * Three-argument F# function bound to a session and a stop environment, so guards can be checked
 * later by work, fallback and optional expression. Each call goes through Session.evaluateFrozen
 * with that environment.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class EvaluateStopGuard : OptimizedClosures.FSharpFunc<IrWork, bool, FSharpOption<string>, bool>
    {
      public Session session;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue> stopEnvironment;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EvaluateStopGuard(Session session, global::Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue> stopEnvironment)
      {
        this.session = session;
        this.stopEnvironment = stopEnvironment;
      }

      public override bool Invoke(IrWork w, bool fallback, FSharpOption<string> expression)
      {
        // A None expression returns the fallback and records nothing. Otherwise the evaluation is
        // recorded as a decision, and a failing evaluation throws after that record has been made.
        return session.evaluateFrozen(stopEnvironment, w, fallback, expression);
      }
    }
  }
}
