/*
 * Simulates a virtual plant behind the fieldbus client interface, alongside helper closures and
 * the state of a real-control session. On each physics step, output bits (doBits) drive ten
 * cylinder positions (cylPos) and pallet positions along a normalized track (palletU). Input bits
 * (diBits) are then rebuilt from those positions and copied into scalarState through the compiled
 * input bindings, and finally timed boolean rules run. The closure classes supply a work-name
 * predicate and string-function wrappers. RealControlSession holds session state and can start a
 * background control thread.
 */
namespace Melronor.Runtime
{
  public static partial class DsRealControlRuntime
  {
    public partial class Xg5000VirtualPlantClient : XgtFieldbus.IXgtFieldbusClient
    {
      /// <summary>
      /// Runs one simulation step in a fixed order: cylinders, then cylinder-driven pallet jumps,
      /// conveyor motion, detectors, input mirroring and rules. Each stage reads what the earlier
      /// stages wrote, so reordering them changes which values the bindings and rules see within
      /// the same step.
      /// </summary>
      internal void stepPhysicsUnlocked()
      {
        Xg5000VirtualPlantClient fb = this;
        int cyl = 0;
        // Cylinder n is driven by output bits 2n (forward) and 2n+1 (backward). Its position is
        // clamped to the range 0 to 1.
        while (cyl < 10)
        {
          bool fwd = fb.doBits[2 * cyl];
          bool bwd = fb.doBits[2 * cyl + 1];
          // Cylinders 1, 2, 4, 6 and 8 take 0.14 s for a full stroke, the rest take 0.2 s.
          // Example: with dtSec = 0.01 and 0.2 s, each step moves 0.05, so a full stroke takes 20
          // steps.
          double travelSec = ((cyl == 1 || cyl == 2 || cyl == 4 || cyl == 6 || cyl == 8) ? 0.14 : 0.2);
          if (fwd && !bwd)
          {
            fb.cylPos[cyl] = global::System.Math.Min(1.0, fb.cylPos[cyl] + fb.dtSec / travelSec);
            // Hold time counts only while the cylinder is not being driven, so any movement resets
            // it to zero.
            fb.cylHoldMs[cyl] = 0.0;
          }
          else if (bwd && !fwd)
          {
            fb.cylPos[cyl] = global::System.Math.Max(0.0, fb.cylPos[cyl] - fb.dtSec / travelSec);
            fb.cylHoldMs[cyl] = 0.0;
          }
          else
          {
            // Both bits on or both off leaves the position unchanged and adds one period to the
            // hold time.
            fb.cylHoldMs[cyl] = fb.cylHoldMs[cyl] + fb.effPeriodMs;
          }
          // Between 0.1 and 0.9 both reed inputs read false, as they would mid-stroke.
          fb.diBits[2 * cyl] = fb.cylPos[cyl] >= 0.9;
          fb.diBits[2 * cyl + 1] = fb.cylPos[cyl] <= 0.1;
          cyl = cyl + 1;
        }
        // When cylinder 0 is at least 72% extended, every pallet at the track end (0.97 or more)
        // or start (0.035 or less) is placed at 0.06. This picks up pallets that the wrap to 0.0
        // further down has sent back.
        if (fb.cylPos[0] >= 0.72)
        {
          int bi = 0;
          while (bi < fb.palletU.Length)
          {
            double u = fb.palletU[bi];
            if (u >= 0.97 || u <= 0.035)
            {
              fb.palletU[bi] = 0.06;
            }
            bi = bi + 1;
          }
        }
        // Cylinder 1 lifts pallets waiting between 0.585 and 0.65 to 0.67, past the 0.66 threshold
        // where the second conveyor segment takes over.
        if (fb.cylPos[1] >= 0.72)
        {
          int bj = 0;
          while (bj < fb.palletU.Length)
          {
            double u2 = fb.palletU[bj];
            if (u2 >= 0.585 && u2 <= 0.65)
            {
              fb.palletU[bj] = 0.67;
            }
            bj = bj + 1;
          }
        }
        // Output bits 20 and 21 lie past the twenty bits used by the cylinders.
        bool seg3 = fb.doBits[21];
        bool seg2 = fb.doBits[20];
        if (seg3)
        {
          // Example: with dtSec = 0.01 in three-pallet mode, a pallet advances 0.0034 per step.
          double wSpeed = fb.dtSec * (fb.isThreePallet ? 0.34 : 0.18);
          int rv0 = 0;
          while (rv0 < fb.palletU.Length)
          {
            double cur = fb.palletU[rv0];
            // Only pallets between 0.05 and 0.62 ride this segment. 0.62 is also the default cap,
            // so pallets stop there until cylinder 1 moves them.
            if (cur >= 0.05 && cur < 0.62)
            {
              bool blocked = false;
              double constraint = 0.62;
              if (fb.isThreePallet)
              {
                // Each stop position is active while its cylinder (2, 4, 6 or 8) is more than 55%
                // extended.
                global::System.Tuple<double, bool>[] zones = new global::System.Tuple<double, bool>[]
                {
                  new global::System.Tuple<double, bool>(0.17, fb.cylPos[2] > 0.55),
                  new global::System.Tuple<double, bool>(0.29, fb.cylPos[4] > 0.55),
                  new global::System.Tuple<double, bool>(0.41, fb.cylPos[6] > 0.55),
                  new global::System.Tuple<double, bool>(0.53, fb.cylPos[8] > 0.55)
                };
                int z = 0;
                while (z < zones.Length)
                {
                  global::System.Tuple<double, bool> spec = zones[z];
                  double zc = spec.Item1;
                  bool zu = spec.Item2;
                  // A pallet that would reach or pass an active stop this step, or sits up to
                  // 0.008 past it, is capped at the stop. Example: cur = 0.168 plus 0.0034 reaches
                  // 0.17, so it is held at 0.17.
                  if (zu && cur <= zc + 0.008 && cur + wSpeed >= zc)
                  {
                    constraint = global::System.Math.Min(constraint, zc);
                  }
                  z = z + 1;
                }
              }
              // Any other pallet ahead by less than 0.1, and not beyond 0.63, blocks this pallet
              // completely for the step. Positions are updated in place, so pallets checked later
              // in the array see moves already made in this pass.
              int so = 0;
              while (so < fb.palletU.Length)
              {
                if (rv0 != so)
                {
                  double other = fb.palletU[so];
                  if (other > cur && other <= 0.63 && other - cur < 0.1)
                  {
                    blocked = true;
                  }
                }
                so = so + 1;
              }
              if (!blocked)
              {
                // The smallest applicable stop caps the move.
                fb.palletU[rv0] = global::System.Math.Min(constraint, cur + wSpeed);
              }
            }
            rv0 = rv0 + 1;
          }
        }
        if (seg2)
        {
          // This segment moves only pallets at 0.66 or beyond, with no blocking or stops.
          double dSpeed = fb.dtSec * 0.45;
          int rv1 = 0;
          while (rv1 < fb.palletU.Length)
          {
            double curr = fb.palletU[rv1];
            if (curr >= 0.66)
            {
              double nextPos = curr + dSpeed;
              // Example: a pallet at 0.9895 moves to 0.994, which is at least 0.99, so it wraps to
              // 0.0.
              fb.palletU[rv1] = ((nextPos >= 0.99) ? 0.0 : nextPos);
            }
            rv1 = rv1 + 1;
          }
        }
        // Detectors reflect the resulting product positions immediately after movement/collision.
        bool[] detectors1 = fb.diBits;
        // Inputs 20 to 25 are set from gxt tests of each pallet against the centers 0.0, 0.17,
        // 0.29, 0.41, 0.53 and 0.62, all with 0.03. Each loop stops at the first pallet that
        // matches.
        int index = 20;
        double[] pallets1 = fb.palletU;
        bool res = false;
        int i = 0;
        while (!res && i < pallets1.Length)
        {
          res |= DsRealControlRuntime.gxt(pallets1[i], 0.0, 0.03);
          i++;
        }
        detectors1[index] = res;
        bool[] detectors2 = fb.diBits;
        int index2 = 21;
        double[] pallets2 = fb.palletU;
        bool res2 = false;
        int i2 = 0;
        while (!res2 && i2 < pallets2.Length)
        {
          res2 |= DsRealControlRuntime.gxt(pallets2[i2], 0.17, 0.03);
          i2++;
        }
        detectors2[index2] = res2;
        bool[] detectors3 = fb.diBits;
        int index3 = 22;
        double[] pallets3 = fb.palletU;
        bool res3 = false;
        int i3 = 0;
        while (!res3 && i3 < pallets3.Length)
        {
          res3 |= DsRealControlRuntime.gxt(pallets3[i3], 0.29, 0.03);
          i3++;
        }
        detectors3[index3] = res3;
        bool[] detectors4 = fb.diBits;
        int index4 = 23;
        double[] pallets4 = fb.palletU;
        bool res4 = false;
        int i4 = 0;
        while (!res4 && i4 < pallets4.Length)
        {
          res4 |= DsRealControlRuntime.gxt(pallets4[i4], 0.41, 0.03);
          i4++;
        }
        detectors4[index4] = res4;
        bool[] detectors5 = fb.diBits;
        int index5 = 24;
        double[] pallets5 = fb.palletU;
        bool res5 = false;
        int i5 = 0;
        while (!res5 && i5 < pallets5.Length)
        {
          res5 |= DsRealControlRuntime.gxt(pallets5[i5], 0.53, 0.03);
          i5++;
        }
        detectors5[index5] = res5;
        bool[] detectors6 = fb.diBits;
        int index6 = 25;
        double[] pallets6 = fb.palletU;
        bool res6 = false;
        int i6 = 0;
        while (!res6 && i6 < pallets6.Length)
        {
          res6 |= DsRealControlRuntime.gxt(pallets6[i6], 0.62, 0.03);
          i6++;
        }
        detectors6[index6] = res6;
        // Copies the new input bits into scalarState for each compiled input binding, keyed by the
        // address's bank field, so the rules below read this step's values.
        DsRealControlRuntime.BoundHardwareInput[] boundInputs = fb.compiled.inputs;
        for (int i7 = 0; i7 < boundInputs.Length; i7++)
        {
          DsRealControlRuntime.BoundHardwareInput binding = boundInputs[i7];
          global::Microsoft.FSharp.Core.FSharpOption<int> idxOpt = fb.tryExtractDiIndex(binding.AddressValue);
          // A null option is F# None. Bindings with no extractable input index are skipped.
          if (idxOpt == null)
          {
            continue;
          }
          global::Microsoft.FSharp.Core.FSharpOption<int> val = idxOpt;
          int value = val.Value;
          // Indexes outside the diBits array are ignored rather than written.
          if (value >= 0 && value < fb.diBits.Length)
          {
            val = idxOpt;
            int value2 = val.Value;
            fb.scalarState[binding.AddressValue.bank] = XgtFieldbus.XgtScalarValue.NewXgtBoolVal(fb.diBits[value2]);
          }
        }
        int rIdx = 0;
        // With an empty rule list, rLen is -1 and the do-while below is skipped entirely.
        int rLen = fb.genericRules.Count - 1;
        if (rIdx <= rLen)
        {
          do
          {
            // Rule tuple layout: trigger tag, trigger value, target tag, target value, delay.
            global::System.Tuple<string, bool, string, bool, double> rule = fb.genericRules[rIdx];
            bool triggerState = rule.Item2;
            bool targetState = rule.Item4;
            string triggerTag = rule.Item1;
            string targetTag = rule.Item3;
            double delayMs = rule.Item5;
            XgtFieldbus.XgtScalarValue resT = null;
            // A missing tag, or a value that is not a boolean, counts as false.
            bool actualTrigger = (fb.scalarState.TryGetValue(triggerTag, out resT) ? (resT is XgtFieldbus.XgtScalarValue.XgtBoolVal boolVal ? boolVal.item : false) : false);
            if (actualTrigger == triggerState)
            {
              double currElapsed = 0.0;
              double elapsed = (fb.genericTimers.TryGetValue(rIdx, out currElapsed) ? currElapsed : 0.0);
              double newElapsed = elapsed + fb.effPeriodMs;
              // Timers are keyed by rule index, so reordering genericRules changes which timer
              // each rule uses.
              fb.genericTimers[rIdx] = newElapsed;
              // delayMs is compared directly against a sum of effPeriodMs values, so the
              // threshold is counted in milliseconds, the same unit as effPeriodMs. Example: with
              // effPeriodMs = 10 and delayMs = 100, the rule fires on the tenth scan in a row that
              // the trigger matches.
              if (newElapsed >= delayMs)
              {
                // The target is rewritten on every matching scan once the delay is reached. Later
                // rules in the list see this write within the same step.
                fb.scalarState[targetTag] = XgtFieldbus.XgtScalarValue.NewXgtBoolVal(targetState);
              }
            }
            else
            {
              // A single mismatching scan restarts the delay from zero.
              fb.genericTimers[rIdx] = 0.0;
            }
            rIdx++;
          }
          while (rIdx != rLen + 1);
        }
      }
    }

    /// <summary>
    /// A predicate over works. It joins SourceName and QualifiedId with a space, then returns true
    /// when the text contains "S01", "S04_하부배출" or "3대동시", using ordinal case-insensitive matching.
    /// </summary>
    [System.Serializable]
    internal sealed class WorkFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool>
    {
      [System.Diagnostics.DebuggerNonUserCode]
      internal WorkFilter()
      {
      }

      public override bool Invoke(global::Melronor.Ir.IrWork w)
      {
        string txt = w.SourceName + " " + w.QualifiedId;
        if (!txt.Contains("S01", global::System.StringComparison.OrdinalIgnoreCase) && !txt.Contains("S04_하부배출", global::System.StringComparison.OrdinalIgnoreCase))
        {
          return txt.Contains("3대동시", global::System.StringComparison.OrdinalIgnoreCase);
        }
        return true;
      }

      /// <summary>
      /// A single shared instance, created once in the static constructor. The class has no state,
      /// so one instance serves every caller.
      /// </summary>
      internal static readonly DsRealControlRuntime.WorkFilter Instance;

      static WorkFilter()
      {
        Instance = new DsRealControlRuntime.WorkFilter();
      }
    }

    /// <summary>
    /// Wraps a string-to-string function and passes each call straight to Inner.
    /// </summary>
    [System.Serializable]
    internal sealed class StringFuncForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    [System.Serializable]
    internal sealed class CurriedStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies Inner to the first argument and wraps the resulting function in
      /// StringFuncForwarder, so a two-argument call goes through both classes.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = Inner.Invoke(arg10);
        return new DsRealControlRuntime.StringFuncForwarder(clo2);
      }
    }

    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class RealControlSession : global::System.IDisposable
    {
      internal string runId;

      internal global::Microsoft.FSharp.Collections.FSharpList<XgtFieldbus.XgtSlotContentionItem> preFlightContention;

      internal DsRealControlRuntime.CompiledRealBundle compiled;

      internal XgtFieldbus.IXgtFieldbusClient client;

      internal DsRealControlRuntime.RealSessionStartConfig StartConfig;

      internal object sessionLock;

      internal global::Melronor.Rt.RtHils.RtHilsEngine engine;

      internal global::Melronor.Rt.RtHils.RtExecPlanV2 plan;

      internal XilsDivergenceSourceMap.XilsSourceMapData srcMap;

      internal global::System.Collections.Concurrent.ConcurrentQueue<string> pendingHmiCommands;

      internal global::System.Collections.Generic.List<int> momentaryClearSlots;

      internal global::System.Collections.Generic.List<int> momentaryClearIntSlots;

      internal global::System.Collections.Generic.List<string> pendingJogAuditWorkIds;

      internal global::System.Collections.Generic.List<string> logs;

      internal int clientHeartbeatSeq;

      internal int lastAppliedHeartbeatSeq;

      internal byte[] p2cBuf;

      internal byte[] c2pBuf;

      internal byte[] pValid;

      internal float[] pReals;

      internal int[] pInts;

      internal byte[] pBools;

      internal byte[] dValid;

      internal float[] dReals;

      internal int[] dInts;

      internal byte[] dBools;

      internal global::System.Tuple<XgtFieldbus.XgtResolvedAddress, bool>[] inReadSpec;

      internal global::System.Tuple<XgtFieldbus.XgtResolvedAddress, bool>[] outReadSpec;

      internal XgtFieldbus.XgtScalarValue[] lastInputValues;

      internal XgtFieldbus.XgtScalarValue[] lastCommandedOutputs;

      internal XgtFieldbus.XgtScalarValue[] lastShadowObservedOutputs;

      internal global::System.Collections.Generic.List<long> scanWallDurationsNs;

      internal long periodNs;

      internal ulong p2cSeq;

      internal ulong lastOutSeq;

      internal long framesEncoded;

      internal long framesAccepted;

      internal long overrunCount;

      internal long shadowDivergenceCount;

      internal global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> firstDivergenceOpt;

      internal DsRealControlRuntime.SafeCutoffConfirmationLevel safeCutoffLevel;

      internal bool safeCutoffVerified;

      internal bool isStopped;

      internal global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> sealedReceiptOpt;

      internal global::System.Threading.CancellationTokenSource cts;

      /// <summary>
      /// Set to Some by StartBackgroundLoopIfNeeded only in periodic-background clock mode.
      /// </summary>
      internal global::Microsoft.FSharp.Core.FSharpOption<global::System.Threading.Thread> bgThreadOpt;

      internal long bootTimestamp;

      internal ProductionManagement.IrProductionTopology prodTopo;

      internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> rollupStageOrderMap;

      internal global::Microsoft.FSharp.Collections.FSharpMap<string, string> callerRollupStageByPassiveSys;

      internal ProductionManagement.TimelineSnapRecorder snapRecorder;

      internal ProductionManagement.Tracker prodTracker;

      internal global::System.Collections.Generic.HashSet<int> prevExplicitTokenRoots;

      internal int lastCycleCountSeen;

      internal bool hasTerminalProductSink;

      internal int maxObservedRawTok;

      internal bool alarmResetPulsePending;

      internal string defaultProdKind;

      internal global::System.Tuple<string, int, int, string>[] opposingReedPairs;

      internal global::Microsoft.FSharp.Core.FSharpOption<int> errMathFaultSlotOpt;

      internal global::Microsoft.FSharp.Core.FSharpOption<int> errR501SlotOpt;

      internal global::Microsoft.FSharp.Core.FSharpOption<int> hmiAnyFaultSlotOpt;

      internal global::Microsoft.FSharp.Core.FSharpOption<int> hmiEstopSlotOpt;

      internal global::Microsoft.FSharp.Core.FSharpOption<int> hmiFirstFaultCodeSlotOpt;

      internal global::Microsoft.FSharp.Core.FSharpOption<int> hmiSysStateSlotOpt;

      internal global::Microsoft.FSharp.Core.FSharpOption<DsRealControlRuntime.SessionFaultEvent> firstSessionFaultOpt;

      internal global::Microsoft.FSharp.Core.FSharpOption<DsRealControlRuntime.SessionFaultEvent> activeEpisodeFirstFaultOpt;

      internal int clearedFaultEpisodeCount;

      /// <summary>
      /// Starts the control loop on its own thread, running run, only when the start configuration
      /// selects ClockPeriodicBackground. In other clock modes this method does nothing.
      /// </summary>
      internal void StartBackgroundLoopIfNeeded()
      {
        // The comparison uses F# generic equality on the clock-mode value.
        if (StartConfig.clockMode.Equals(DsRealControlRuntime.RealClockMode.ClockPeriodicBackground, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
        {
          // Wall-clock overrun enforcement is switched off for the virtual plant client and on for
          // any other client.
          engine.EnforceWallClockOverrun = !(client is Xg5000VirtualPlantClient);
          global::System.Threading.Thread newThr = new global::System.Threading.Thread(new global::System.Threading.ThreadStart(run));
          // As a background thread it does not keep the process alive. The name includes runId so
          // the thread can be told apart per session.
          newThr.IsBackground = true;
          newThr.Name = "MelronorRealControlLoop-" + runId;
          // The thread is stored before it is started, so bgThreadOpt already holds it once run
          // begins.
          bgThreadOpt = global::Microsoft.FSharp.Core.FSharpOption<global::System.Threading.Thread>.Some(newThr);
          newThr.Start();
        }
      }
    }
  }
}
