/*
 * Adapts Session.emit to a unit-returning F# function. Decisions passed through it are appended
 * until the session's maxDecisions cap is reached; after that the session only marks overflow.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class SessionDecisionRecorder : global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, Unit>
    {
      public Session session;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SessionDecisionRecorder(Session session)
      {
        this.session = session;
      }

      public override Unit Invoke(ControlRuntimeDecision d)
      {
        session.emit(d);
        return null;
      }
    }
  }
}
