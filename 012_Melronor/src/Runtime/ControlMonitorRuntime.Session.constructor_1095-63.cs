/*
 * Predicate over work ids: true when the work has an execution id above zero and its
 * initialFinishedFlag is not set. A work with exec id 0 or below is never pending, and an unknown
 * id makes the kernel map lookup throw.
 */
using System;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsPendingWork : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public Session session;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsPendingWork(Session session)
      {
        this.session = session;
      }

      public override bool Invoke(string id)
      {
        WorkRuntimeState workRuntimeState = session.kernel.works[id];
        if (workRuntimeState.execIdValue > 0)
        {
          return !workRuntimeState.initialFinishedFlag;
        }
        return false;
      }
    }
  }
}
