/*
 * Shared F# function returning the name from a (name, scalar value) pair of the kind
 * Session.preparedVariable produces; applied to ("Plant.Speed", value) it returns "Plant.Speed".
 */
using System;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class TupleFirst : global::Microsoft.FSharp.Core.FSharpFunc<Tuple<string, ScalarValue>, string>
    {
      internal static readonly TupleFirst Instance = new TupleFirst();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TupleFirst()
      {
      }

      public override string Invoke(Tuple<string, ScalarValue> tupledArg)
      {
        return tupledArg.Item1;
      }
    }
  }
}
