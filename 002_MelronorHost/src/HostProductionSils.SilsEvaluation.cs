/*
 * Chooses which software-in-the-loop simulation runs for a production evaluation, based on the
 * requested execution mode and what the options and project contain, and returns its scan frames.
 * A physical plant run yields a lifecycle policy, while a closed-loop model run yields an optional
 * int/string pair instead. Returning None means neither simulation applies and the caller must
 * handle the evaluation another way.
 */
using System;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using System.Text.Json;
using System.Text.Json.Nodes;

using Melronor.Ir;
using static Melronor.Runtime.ProductionManagement;

namespace Melronor.Host
{
  public static partial class HostProductionSils
  {
    /// <summary>
    /// Returns Some(Ok) with frames plus the optional policy and pair, Some(Error) when the
    /// closed-loop run fails, or None when no mode matches.
    /// </summary>
    public static FSharpOption<FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<SilsLifecyclePolicy>, FSharpOption<Tuple<int, string>>>, string>> tryRunSilsEvaluation(
      string source,
      ControlProjectIr ir,
      IrProductionTopology topo,
      JsonObject opts,
      int scanPeriodMs,
      FSharpOption<int> explicitMaxScansOpt,
      bool hasCalls,
      bool hasExplicitStimulus,
      FSharpFunc<int, FSharpFunc<bool, FSharpFunc<ProductionScanFrame, ProductionScanFrame>>> applyFaults,
      FSharpFunc<int, bool> isHardFaultAtScan,
      int maxFaultScan,
      Tracker tracker,
      FSharpOption<TimelineSnapRecorder> snapRecorderOpt)
    {
      // A missing mode becomes "", so " sils " is read as "SILS" and an absent value lets the
      // fallback conditions below decide.
      var executionMode = (tryStr(opts, "executionMode")?.Value ?? "").Trim().ToUpperInvariant();
      var rawOpts = opts != null && (opts.ContainsKey("silsPlants") || opts.ContainsKey("silsProfile"));
      // Only the closed-loop fallback uses this check.
      var hasSilsPlant = Microsoft.FSharp.Collections.ListModule.Exists(TailPresencePredicate.Instance, ir.Works);
      // The physical run is checked first, so an empty mode with silsPlants or silsProfile keys
      // goes here even when hasCalls is true.
      if (executionMode == "DS_SILS" || executionMode == "SILS" || (executionMode == "" && rawOpts))
      {
        var t = runDsSilsPhysical(source, ir, topo, opts, scanPeriodMs, explicitMaxScansOpt,
          applyFaults, isHardFaultAtScan, maxFaultScan, tracker, snapRecorderOpt);
        // In F#, a null option is None, so the third tuple item has no value here.
        return FSharpOption<FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<SilsLifecyclePolicy>, FSharpOption<Tuple<int, string>>>, string>>.Some(
          FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<SilsLifecyclePolicy>, FSharpOption<Tuple<int, string>>>, string>.NewOk(
            Tuple.Create(t.Item1, t.Item2, (FSharpOption<Tuple<int, string>>)null)));
      }
      // With no explicit mode, the model plant is chosen only for code that has calls, no Works
      // entry matching the predicate and no explicit stimulus.
      if (executionMode == "SILS_MODEL_PLANT" || (executionMode == "" && hasCalls && !hasSilsPlant && !hasExplicitStimulus))
      {
        var silsRes = runSilsClosedLoop(source, topo, opts, scanPeriodMs, explicitMaxScansOpt,
          applyFaults, isHardFaultAtScan, maxFaultScan, tracker, snapRecorderOpt);
        // The error text is passed on unchanged, wrapped in Some so the caller does not read it as
        // "not applicable".
        if (silsRes.IsError)
        {
          return FSharpOption<FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<SilsLifecyclePolicy>, FSharpOption<Tuple<int, string>>>, string>>.Some(
            FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<SilsLifecyclePolicy>, FSharpOption<Tuple<int, string>>>, string>.NewError(silsRes.ErrorValue));
        }
        var okTuple = silsRes.ResultValue;
        return FSharpOption<FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<SilsLifecyclePolicy>, FSharpOption<Tuple<int, string>>>, string>>.Some(
          FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<SilsLifecyclePolicy>, FSharpOption<Tuple<int, string>>>, string>.NewOk(
            Tuple.Create(okTuple.Item1, (FSharpOption<SilsLifecyclePolicy>)null, okTuple.Item2)));
      }
      // None lets the caller fall through to non-SILS evaluation.
      return null;
    }
  }
}
