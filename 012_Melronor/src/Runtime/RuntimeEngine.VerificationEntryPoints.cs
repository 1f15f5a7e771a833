/*
 * Runs verification of a control-project IR and prepares data for 3D frames. The main entry
 * refuses unsupported token assignments, runs the IR under API admission and hands the snapshots,
 * admission report and stall verdict to the stub-based verifier. Frame building picks one stroke
 * target per system and maps each scan snapshot to a frame. Stroke targets come from a clamped
 * explicit value, then mutex priority, then retract/extend naming rules. Small helpers run
 * synthetic checks for mutex ordering and zone ST equivalence, and turn a possibly unevaluated
 * outcome into an adversarial scenario result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Core;
using Melronor.Rt;

namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    /// <summary>
    /// Runs the IR under API admission, then delegates to runIrVerificationWithApiStub with that
    /// run's snapshots, effective stimulus and stall verdict; the stub run is given None for its
    /// last option.
    /// </summary>
    public static Tuple<VerificationReport, ApiAdmissionReport> verifyWithApiAdmissionAndSdfWithPlan(FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir, int numScans, bool adaptive, bool repeatDefault, FSharpOption<FSharpList<string>> plannedCmdWorkIdsOpt, FSharpMap<string, int> initialTokens, FSharpMap<int, FSharpSet<string>> externalStimulus, bool runMutationHarness, CancellationToken ct, FSharpFunc<Tuple<int, int>, Unit> onProgress, FSharpMap<int, FSharpMap<string, ScalarValue>> inputSchedule = null)
    {
      // A token assignment the finite targets cannot evaluate is refused before any run
      // (validateTokenAssignments), as the RT refuses it.
      ClosedInitialGuard.requireTokenAssignmentsSupported(ir);
      FSharpMap<string, int> baselineTokens = initialTokens.IsEmpty ? MapModule.Empty<string, int>() : initialTokens;
      Tuple<FSharpList<ScanSnapshot>, ApiAdmissionReport> admissionRun = runIrWithApiAdmission(ir, numScans, adaptive, repeatDefault, plannedCmdWorkIdsOpt, baselineTokens, externalStimulus, ct, onProgress, inputSchedule);
      FSharpList<ScanSnapshot> snaps = admissionRun.Item1;
      ApiAdmissionReport apiAdmission = admissionRun.Item2;
      // Copied into a List so the count and the snapshots can be reused for both the cancelled
      // report and the stub run.
      List<ScanSnapshot> snapsCs = new List<ScanSnapshot>(snaps);
      int baseScans = snapsCs.Count;
      FSharpMap<int, FSharpSet<string>> effectiveStim = apiAdmission.effectiveStimulusMap;
      // Built with OfList, so if two works produce the same key the later work in ir.Works wins.
      FSharpMap<string, IrWork> worksByIdMap = MapModule.OfList(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkIdPairer.Instance, ir.Works));
      FSharpOption<string> stallReason = apiAdmission.stallReasonText;
      // The stall is treated as an origin not ready for generated ST when the stall text is one of
      // three fixed codes, or when any stall finding passes the verdict filter; a missing stall
      // text still allows the filter check.
      bool originNotReadyForGeneratedSt = stallReason != null
        && (string.Equals(stallReason.Value, "ORIGIN_FLOW_NOT_READY_FOR_AUTO") || string.Equals(stallReason.Value, "HETERO_ASSEMBLY_MISMATCH") || string.Equals(stallReason.Value, "NEXT_ROUND_COMMAND_NOT_STARTED")
          || ListModule.Exists<StallFinding>(new StallFindingVerdictFilter(ir, worksByIdMap), apiAdmission.stallFindingList));
      // Cancellation is checked only after the admission run, so the CANCELLED report still
      // carries the snapshots gathered so far, with zero counts and no mutants.
      if (ct.IsCancellationRequested)
      {
        VerificationReport cancelledReport = new VerificationReport(
          "CANCELLED", null,
          snapsCs.Count,
          ir.ScanPeriodMs,
          0,
          0,
          0d,
          ListModule.Empty<MutantResult>(),
          SeqModule.ToList(snapsCs),
          FSharpList<ScanSnapshot>.Empty);
        return Tuple.Create(cancelledReport, apiAdmission);
      }
      Tuple<VerificationReport, ApiAdmissionReport> baseReport = runIrVerificationWithApiStub(
        sdfOpt, ir, runMutationHarness, ct, onProgress, baselineTokens,
        apiAdmission, snapsCs, baseScans, effectiveStim,
        originNotReadyForGeneratedSt, FSharpOption<bool>.None);
      return baseReport;
    }

    /// <summary>
    /// Same check with no cancellation and a progress callback that does nothing.
    /// </summary>
    public static VerificationReport verifyIrAndStEquivalenceWithStimulus(ControlProjectIr ir, int numScans, FSharpMap<string, int> initialTokens, FSharpMap<int, FSharpSet<string>> externalStimulus, bool runMutationHarness)
    {
      return verifyIrAndStEquivalenceWithCancellation(ir, numScans, initialTokens, externalStimulus, runMutationHarness, CancellationToken.None, NoOpProgressCallback.Instance);
    }

    /// <summary>
    /// Matches only the segment after the last '.', lower-cased invariantly: "Cyl1.Retract_A" gives
    /// "retract_a" and matches, and "X.B_BWD" gives "b_bwd" and matches through the final check. A
    /// null id throws.
    /// </summary>
    internal static bool IsRetractWorkId(string wid)
    {
      int sep = wid.LastIndexOf('.');
      string name = sep >= 0 ? wid.Substring(sep + 1) : wid;
      string lower = name.ToLowerInvariant();
      if (string.Equals(lower, "retract") || lower.StartsWith("retract_") || lower.EndsWith("_retract") || lower.Contains("후진") || string.Equals(lower, "bwd") || lower.StartsWith("bwd_"))
      {
        return true;
      }
      return lower.EndsWith("_bwd");
    }

    /// <summary>
    /// Uses the same segment rule as IsRetractWorkId. A name can satisfy both tests; callers test
    /// retract first, so retract wins.
    /// </summary>
    internal static bool IsExtendWorkId(string wid)
    {
      int sep = wid.LastIndexOf('.');
      string name = sep >= 0 ? wid.Substring(sep + 1) : wid;
      string lower = name.ToLowerInvariant();
      if (string.Equals(lower, "extend") || lower.StartsWith("extend_") || lower.EndsWith("_extend") || lower.Contains("전진") || string.Equals(lower, "fwd") || lower.StartsWith("fwd_") || lower.EndsWith("_fwd"))
      {
        return true;
      }
      return lower.Contains("언로딩");
    }

    /// <summary>
    /// Gives 0 or 1 for a work in a mutex pair, and matchValue must be Some. Naming rules are tried
    /// on the work, then on its partner, before falling back to comparing (Uid, Id) keys.
    /// </summary>
    internal static FSharpOption<double> ResolveMutexPriority(FSharpMap<string, IrWork> worksByIdMap, string wid, FSharpOption<IrMutex> matchValue, Unit unitVar)
    {
      IrMutex mutex = matchValue.Value;
      // If wid is neither side of the mutex, Left is used as the partner.
      string other = string.Equals(mutex.Left, wid) ? mutex.Right : mutex.Left;
      if (IsRetractWorkId(wid))
      {
        return FSharpOption<double>.Some(0d);
      }
      if (IsExtendWorkId(wid))
      {
        return FSharpOption<double>.Some(1d);
      }
      if (IsExtendWorkId(other))
      {
        return FSharpOption<double>.Some(0d);
      }
      if (IsRetractWorkId(other))
      {
        return FSharpOption<double>.Some(1d);
      }
      IrWork found;
      string keyUid;
      string keyId;
      FSharpOption<IrWork> ow = MapModule.TryFind(wid, worksByIdMap);
      if (ow != null)
      {
        found = ow.Value;
        keyUid = found.Uid;
        keyId = found.Id;
      }
      else
      {
        // An unknown work gets an empty Uid, which compares below the "~" given to an unknown
        // partner, so two unknown works both get 1.
        keyUid = "";
        keyId = wid;
      }
      Tuple<string, string> mk = Tuple.Create(keyUid, keyId);
      ow = MapModule.TryFind(other, worksByIdMap);
      if (ow != null)
      {
        found = ow.Value;
        keyUid = found.Uid;
        keyId = found.Id;
      }
      else
      {
        keyUid = "~";
        keyId = other;
      }
      Tuple<string, string> ok = Tuple.Create(keyUid, keyId);
      // The greater key gets 0. For example, with keys ("u2","A") and ("u1","B"), A gets 0 and B
      // gets 1, so two known works with different keys split the pair.
      return FSharpOption<double>.Some(LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic<Tuple<string, string>>(mk, ok) ? 0d : 1d);
    }

    /// <summary>
    /// Resolution order: explicit target, then the first mutex that WorkMutexMatcher accepts, then
    /// retract (0) or extend (1) naming; None if nothing applies.
    /// </summary>
    internal static FSharpOption<double> ResolveWorkTarget(ControlProjectIr ir, FSharpMap<string, double> explicitTargets, FSharpMap<string, IrWork> worksByIdMap, string wid)
    {
      FSharpOption<double> it = MapModule.TryFind(wid, explicitTargets);
      double ex;
      if (it != null)
      {
        ex = it.Value;
        // Explicit targets are clamped to [0,1]: 1.7 becomes 1 and -0.2 becomes 0.
        return FSharpOption<double>.Some(Math.Min(1d, Math.Max(0d, ex)));
      }
      FSharpOption<IrMutex> mo = ListModule.TryFind<IrMutex>(new WorkMutexMatcher(wid), ir.Mutexes);
      if (mo != null)
      {
        return ResolveMutexPriority(worksByIdMap, wid, mo, null);
      }
      if (IsRetractWorkId(wid))
      {
        return FSharpOption<double>.Some(0d);
      }
      if (IsExtendWorkId(wid))
      {
        return FSharpOption<double>.Some(1d);
      }
      return null;
    }

    /// <summary>
    /// Produces one frame per scan snapshot, using per-work seed paths, works grouped by system and
    /// one stroke target per system.
    /// </summary>
    public static FSharpList<Mils3DFrame> compute3dSceneAndMilsFramesWithBindings(ControlProjectIr ir, int numScans, FSharpMap<string, int> initialTokens, FSharpMap<int, FSharpSet<string>> externalStimulus, FSharpMap<string, double> explicitTargets, FSharpMap<string, double> strokeBySystem, FSharpMap<string, double> retainedPoses, FSharpSet<string> sensorVerifiedSystems)
    {
      FSharpMap<string, int> baselineTokens = initialTokens.IsEmpty ? MapModule.Empty<string, int>() : initialTokens;
      FSharpList<ScanSnapshot> snaps;
      // A plain scan run is used when stimulus or tokens are supplied or no default repeat round
      // exists. Otherwise the admission run is non-adaptive, repeats the default round and its
      // report is discarded.
      if (!externalStimulus.IsEmpty || !initialTokens.IsEmpty || defaultRepeatRound(ir) == null)
      {
        snaps = runScans(ir, numScans, resolveStimulus(ir, externalStimulus), baselineTokens);
      }
      else
      {
        snaps = runIrWithApiAdmission(ir, numScans, false, true, null, baselineTokens, externalStimulus, CancellationToken.None, NoOpProgressSink.Instance).Item1;
      }

      FSharpMap<string, FSharpList<double>> pathByWorkId = MapModule.OfList(ListModule.MapIndexed<IrWork, Tuple<string, FSharpList<double>>>(
        SeedCoordinateMapper.Instance,
        ir.Works));
      FSharpMap<string, IrWork> worksByIdMap = MapModule.OfList(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkIdPairing2.Instance, ir.Works));
      FSharpList<Tuple<string, FSharpList<IrWork>>> movingBySystem = ListModule.GroupBy<IrWork, string>(
        WorkSystemNameSelector.Instance,
        ir.Works);
      Dictionary<string, Tuple<double, double, double, double, FSharpOption<string>>> systemTravelByName = new Dictionary<string, Tuple<double, double, double, double, FSharpOption<string>>>();
      FSharpList<Tuple<string, FSharpList<IrWork>>> gs = movingBySystem;
      // Walks the grouped list by hand; the empty list's tail is null, so the body runs once per
      // system group.
      FSharpList<Tuple<string, FSharpList<IrWork>>> xs = gs.TailOrNull;
      while (xs != null)
      {
        Tuple<string, FSharpList<IrWork>> group = gs.HeadOrDefault;
        FSharpList<IrWork> ws = group.Item2;
        string name = group.Item1;
        FSharpOption<IrWork> anchorOpt = ListModule.TryFind<IrWork>(
          FinishedWorkSelector.Instance,
          ws);
        double strokeTarget;
        // A retained pose takes precedence over the anchor work's target and is clamped to [0,1]
        // in the same way.
        FSharpOption<double> rp = MapModule.TryFind(name, retainedPoses);
        if (rp != null)
        {
          double v = rp.Value;
          strokeTarget = Math.Min(1d, Math.Max(0d, v));
        }
        else
        {
          FSharpOption<double> mapped;
          if (anchorOpt != null)
          {
            IrWork anchor = anchorOpt.Value;
            mapped = ResolveWorkTarget(ir, explicitTargets, worksByIdMap, anchor.Id);
          }
          else
          {
            mapped = null;
          }

          // With no anchor work or no resolvable target, the system sits at 0.
          strokeTarget = mapped != null ? mapped.Value : 0d;
        }

        // The same target fills all four travel slots, along with the anchor's id when there is
        // one.
        systemTravelByName[name] = Tuple.Create(strokeTarget, strokeTarget, strokeTarget, strokeTarget,
          anchorOpt != null ? FSharpOption<string>.Some(anchorOpt.Value.Id) : null);
        gs = xs;
        xs = gs.TailOrNull;
      }

      return ListModule.Map<ScanSnapshot, Mils3DFrame>(
        new Mils3DFrameBuilder(ir, explicitTargets, strokeBySystem, sensorVerifiedSystems, pathByWorkId, worksByIdMap, movingBySystem, systemTravelByName),
        snaps);
    }

    /// <summary>
    /// Only the two model fault kinds become None; any other exception propagates to the caller.
    /// </summary>
    internal static FSharpOption<bool> TryEvaluateGuarded(FSharpFunc<Unit, bool> evaluate)
    {
      try
      {
        return FSharpOption<bool>.Some(evaluate.Invoke(null));
      }
      catch (GuardArithmeticFaultException)
      {
        return null;
      }
      catch (TokenWriteMaskConflictException)
      {
        return null;
      }
    }

    /// <summary>
    /// Needs at least two works, because indexes 0 and 1 throw otherwise. It passes unless both
    /// works are "Going" in the first snapshot after both are stimulated at scan 0.
    /// </summary>
    internal static bool VerifySystemMutexOrdering(ControlProjectIr ir, FSharpMap<string, int> baseTokens, Unit unitVar)
    {
      string firstWid = ir.Works[0].Id;
      string secondWid = ir.Works[1].Id;
      // Copies the IR with its mutex list replaced by a single system mutex on the first two
      // works, so no other mutex affects the result.
      ControlProjectIr mutexIr = new ControlProjectIr(ir.Schema, ir.SchemaVersion, ir.LanguageVersion, ir.ProjectName, ir.ProjectUid, ir.ActiveSystems, ir.SystemRoles, ir.ScanPeriodMs, ir.Works, ir.Edges,
        FSharpList<IrMutex>.Cons(new IrMutex("system", firstWid, secondWid), FSharpList<IrMutex>.Empty),
        ir.ZoneMutexes, ir.Apis, ir.ScopedApis, ir.Products, ir.Variables, ir.Observes, ir.TypedInputErrors, ir.EntryWorkIds, ir.OriginEntryWorkIds, ir.OriginSinkWorkIds, ir.ApiCommandWorkIds, ir.ApiRounds, ir.ProductApiRounds, ir.IoBindingPlan, ir.Barriers, ir.Minted4IdRegistry, ir.InputSnapshot, ir.ProjectedEffectiveInterlocks);
      FSharpList<string> bothWids = FSharpList<string>.Cons(firstWid, FSharpList<string>.Cons(secondWid, FSharpList<string>.Empty));
      FSharpMap<int, FSharpSet<string>> stimulus = MapModule.OfList(
        FSharpList<Tuple<int, FSharpSet<string>>>.Cons(Tuple.Create(0, new FSharpSet<string>(bothWids)), FSharpList<Tuple<int, FSharpSet<string>>>.Empty));
      FSharpList<ScanSnapshot> snaps = runScans(mutexIr, 2, stimulus, baseTokens);
      // If the first work is not Going, the check passes without looking at the second.
      if (string.Equals(snaps[0].phaseMap[firstWid], "Going"))
      {
        return !string.Equals(snaps[0].phaseMap[secondWid], "Going");
      }
      return true;
    }

    /// <summary>
    /// Runs four IR scans and four scans of the generated zone ST under the same stimulus. Both
    /// must show the first work Going with its output flag off at snapshot index 2; a missing key
    /// throws.
    /// </summary>
    internal static bool VerifyZoneStEquivalence(ControlProjectIr ir, string firstWid, FSharpMap<string, int> baseTokens, FSharpMap<int, FSharpSet<string>> firstStim, Unit unitVar)
    {
      // Floors the first work's overridden duration at 1 ms, so a scan period of 0 becomes 1.
      int durationMs = Math.Max(1, ir.ScanPeriodMs);
      ControlProjectIr overriddenIr = new ControlProjectIr(ir.Schema, ir.SchemaVersion, ir.LanguageVersion, ir.ProjectName, ir.ProjectUid, ir.ActiveSystems, ir.SystemRoles, ir.ScanPeriodMs,
        ListModule.Map<IrWork, IrWork>(new FirstWorkDurationOverride(firstWid, durationMs), ir.Works),
        ir.Edges, ir.Mutexes, ir.ZoneMutexes, ir.Apis, ir.ScopedApis, ir.Products, ir.Variables, ir.Observes, ir.TypedInputErrors, ir.EntryWorkIds, ir.OriginEntryWorkIds, ir.OriginSinkWorkIds, ir.ApiCommandWorkIds, ir.ApiRounds, ir.ProductApiRounds, ir.IoBindingPlan, ir.Barriers, ir.Minted4IdRegistry, ir.InputSnapshot, ir.ProjectedEffectiveInterlocks);
      FSharpList<ScanSnapshot> irSnaps = runScans(overriddenIr, 4, firstStim, baseTokens);
      string stSource = CodegenEngine.generateSt5Zone(overriddenIr, "LS_XG5000_XGI_COMPACT/1");
      FSharpList<ScanSnapshot> stSnaps = runZeroAstStVerifierWithCancellation(stSource, overriddenIr, 4, firstStim, baseTokens, CancellationToken.None);
      return string.Equals(irSnaps[2].phaseMap[firstWid], "Going")
        && !irSnaps[2].outputFlags[firstWid]
        && string.Equals(stSnaps[2].phaseMap[firstWid], "Going")
        && !stSnaps[2].outputFlags[firstWid];
    }

    /// <summary>
    /// Maps an optional outcome to a verdict: None gives NOT_EVALUATED. A result counts as
    /// evaluated only when it is applicable and was evaluated; for example, applicable false with
    /// Some true records PASS but NOT_APPLICABLE.
    /// </summary>
    internal static AdversarialScenarioResult BuildAdversarialResult(string id, string cat, FSharpOption<bool> pass, string inv, bool applicable, string reason)
    {
      string verdict;
      if (pass == null)
      {
        verdict = "NOT_EVALUATED";
      }
      else
      {
        verdict = pass.Value ? "PASS" : "FAIL";
      }
      bool evaluated = applicable && pass != null;
      string applicableVerdict = applicable ? verdict : "NOT_APPLICABLE";
      // The longer reason is paired with TryEvaluateGuarded returning None for a guard or
      // write-mask fault.
      string fullReason = pass != null
        ? reason
        : string.Concat(reason, " The synthetic start reached a guard or TokenAssign that faults (MOD 0, int32 overflow) or a fork join with a WriteMask conflict outside the model's own order, so the check was not evaluated.");
      return new AdversarialScenarioResult(id, cat, verdict, inv, "engine", evaluated, true, applicableVerdict, verdict, fullReason);
    }
  }
}
