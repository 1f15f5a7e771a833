using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.ArtifactScan;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    /// <summary>
    /// Brings an instruction-observation overlay into its canonical form for a monitor frame: the
    /// attempt id, the normalized manifest hash, the scan period and the logical time of its state
    /// scan are stamped on it, and its records are ordered by instruction index and numbered
    /// 0..n-1 in that order. The overlay object itself is changed and returned.
    /// </summary>
    public static JsonObject normalizeInstructionObservationOverlayInPlace(string attemptId, string manifestSha256, int scanPeriodMs, JsonObject overlay)
    {
      long stateScan = overlay["stateScan"] is JsonNode s ? s.GetValue<long>() : 0L;
      overlay["attemptId"] = attemptId;
      overlay["manifestSha256"] = ArtifactTraceProjector.normalizeSha(manifestSha256);
      overlay["scanPeriodMs"] = scanPeriodMs;
      overlay["logicalTimeNs"] = (stateScan * scanPeriodMs * 1000000L).ToString(CultureInfo.InvariantCulture);
      if (overlay["records"] is JsonArray records)
      {
        List<JsonNode> ordered = records.Select((r, i) => (r, i))
          .OrderBy(t => t.r?["instructionIndex"] is JsonNode ix ? ix.GetValue<int>() : int.MaxValue).ThenBy(t => t.i)
          .Select(t => t.r).ToList();
        records.Clear();
        int seq = 0;
        foreach (JsonNode r in ordered)
        {
          if (r is JsonObject o)
          {
            o["observationSequence"] = seq++;
            o["attemptId"] = attemptId;
          }
          records.Add(r);
        }
      }
      return overlay;
    }
  }
}
