/*
 * Predicate over work ids, bound to a session and a list of causal edge groups. A work counts as
 * done when it is in the Finish phase, or when some causal edge from it to an exit endpoint has
 * been consumed. The phase test runs first, so the edge scan is skipped for works that have
 * finished.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsCausallyDone : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public Session session;

      public FSharpList<IrEdgeGroup> causal;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsCausallyDone(Session session, FSharpList<IrEdgeGroup> causal)
      {
        this.session = session;
        this.causal = causal;
      }

      public override bool Invoke(string id)
      {
        return session.kernel.works[id].phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer) || ListModule.Exists<IrEdgeGroup>(new EdgeFromIdToExit(session, id), causal);
      }
    }
  }
}
