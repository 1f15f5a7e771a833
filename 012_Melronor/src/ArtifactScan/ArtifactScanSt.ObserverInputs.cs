using System;
using System.Collections.Generic;
using Melronor.Ir;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanSt
{
  public partial class StScanRunner
  {
    /// <summary>
    /// Writes queued input values straight into the committed bank (an input's validity flag,
    /// when it has one, goes TRUE with it), then the override values; used by the PLC instruction
    /// observer between scans.
    /// </summary>
    internal void ApplyInputSlotsFast(List<Tuple<int, ScalarValue, int>> inputs, List<Tuple<int, ScalarValue>> overrides)
    {
      lock (gate)
      {
        foreach (Tuple<int, ScalarValue, int> i in inputs)
        {
          committedArr[i.Item1] = normalizeScalar(i.Item2);
          if (i.Item3 >= 0) committedArr[i.Item3] = boolTrue;
        }
        foreach (Tuple<int, ScalarValue> o in overrides) committedArr[o.Item1] = normalizeScalar(o.Item2);
        committedMapDirty = true;
      }
    }
  }
}
