using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {
    /// <summary>
    /// One warning per call of an executing caller that IR lowering marked unsupported, with the
    /// lowering's reasons; requireCallExecutionSupported refuses the same calls.
    /// </summary>
    public static FSharpList<CommissioningAdvisory> findUnsupportedPlcCallAdvisories(ControlProjectIr ir)
    {
      var acc = new System.Collections.Generic.List<CommissioningAdvisory>();
      foreach (IrWork w in ir.Works)
      {
        if (!IrCutRoles.isCallerInExecutionCut(ir, w.SystemName)) continue;
        foreach (IrCallSpec cb in w.CallBindings)
        {
          if (cb.ExecutionUnsupportedReasons.IsEmpty) continue;
          acc.Add(new CommissioningAdvisory("PREFLIGHT-W004_CALL_EXECUTION_UNSUPPORTED", "warning", "call-execution", cb.CallId, w.SystemName,
            FSharpOption<string>.Some(w.Id), FSharpOption<string>.Some(cb.TargetWorkId), null, null, null, null,
            $"CALL-E422_UNSUPPORTED: {cb.CallId}: {string.Join("; ", cb.ExecutionUnsupportedReasons)}"));
        }
      }
      return ListModule.OfSeq(acc);
    }

    /// <summary>
    /// Turns one (system name, works) group into (system name, set of work ids).
    /// </summary>
    [Serializable]
    internal sealed class GroupSetMapper : FSharpFunc<Tuple<string, FSharpList<IrWork>>, Tuple<string, FSharpSet<string>>>
    {
      internal static readonly GroupSetMapper Instance = new GroupSetMapper();

      public override Tuple<string, FSharpSet<string>> Invoke(Tuple<string, FSharpList<IrWork>> group)
      {
        return new Tuple<string, FSharpSet<string>>(group.Item1, new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdProjection.Instance, group.Item2)));
      }
    }

    /// <summary>
    /// Key of a stub target: the id of its entry work.
    /// </summary>
    [Serializable]
    internal sealed class CallTupleWorkIdSelector : FSharpFunc<Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool>, string>
    {
      internal static readonly CallTupleWorkIdSelector Instance = new CallTupleWorkIdSelector();

      public override string Invoke(Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool> target)
      {
        return target.Item5.Id;
      }
    }

    /// <summary>
    /// Turns one (entry id, stub targets) group into (entry id, number of stub targets).
    /// </summary>
    [Serializable]
    internal sealed class AttemptCountMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool>>>, Tuple<string, int>>
    {
      internal static readonly AttemptCountMapper Instance = new AttemptCountMapper();

      public override Tuple<string, int> Invoke(Tuple<string, FSharpList<Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool>>> group)
      {
        return new Tuple<string, int>(group.Item1, group.Item2.Length);
      }
    }
  }
}
