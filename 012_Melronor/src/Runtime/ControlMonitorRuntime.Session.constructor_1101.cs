/*
 * Folder that adds one boolean per work to a scalar environment, keyed by the work's qualified id.
 * The value is true exactly when the kernel state for the work's plain Id is in Finish.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class AddFinishedFlag : OptimizedClosures.FSharpFunc<FSharpMap<string, ScalarValue>, IrWork, FSharpMap<string, ScalarValue>>
    {
      public Session session;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AddFinishedFlag(Session session)
      {
        this.session = session;
      }

      public override FSharpMap<string, ScalarValue> Invoke(FSharpMap<string, ScalarValue> env, IrWork work)
      {
        string qualifiedId = work.QualifiedId;
        // The state is looked up by plain Id but stored under the qualified id: work W1 with
        // qualified id Line.W1 in Finish adds Line.W1 = true. MapModule.Add returns a new map in
        // which any existing entry with that key is replaced, and env itself stays unchanged.
        ScalarValue value = ScalarValue.NewBooleanValue(session.kernel.works[work.Id].phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer));
        return global::Microsoft.FSharp.Collections.MapModule.Add<string, ScalarValue>(qualifiedId, value, env);
      }
    }
  }
}
