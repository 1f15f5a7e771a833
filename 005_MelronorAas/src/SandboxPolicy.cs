/*
 * Decides a sandbox promotion verdict for a control project by combining structural checks on its
 * zone mutexes and pairwise mutexes with the scan traces and evidence status of a verification
 * report. computeSandboxPromotion evaluates zone capacity, mutex hazards, IR/ST token agreement
 * and report completeness one after another, then feeds them into an ordered verdict chain and
 * packs the flags into a SandboxPromotionResult. HasMutexBetween is a standalone lookup over the
 * project's mutex list that ignores the order of the two names. Every result is derived from the
 * arguments alone, with no state kept between calls.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using LanguagePrimitives = Microsoft.FSharp.Core.LanguagePrimitives;
using Operators = Microsoft.FSharp.Core.Operators;
using ControlProjectIr = Melronor.Ir.ControlProjectIr;
using CodegenEngine = Melronor.Codegen.CodegenEngine;
using DivergenceRecord = Melronor.Runtime.DivergenceRecord;
using EndpointItem = Melronor.Core.EndpointItem;
using IrEdgeGroup = Melronor.Ir.IrEdgeGroup;
using IrMutex = Melronor.Ir.IrMutex;
using IrWork = Melronor.Ir.IrWork;
using IrZoneMutex = Melronor.Ir.IrZoneMutex;
using ScanSnapshot = Melronor.Runtime.ScanSnapshot;
using VerificationReport = Melronor.Runtime.VerificationReport;

namespace Melronor.Aas;

[CompilationMapping(SourceConstructFlags.Module)]
internal static partial class SandboxPolicy
{
  /// <summary>
  /// Returns true when some mutex links a and b in either orientation, and false for an empty mutex
  /// list. Example: a mutex with Left "B" and Right "A" matches a call with a = "A" and b = "B".
  /// </summary>
  internal static bool HasMutexBetween(ControlProjectIr ir, string a, string b)
  {
    return ListModule.Exists<IrMutex>(FuncConvert.FromFunc<IrMutex, bool>(delegate(IrMutex m)
    {
      if (string.Equals(m.Left, a) && string.Equals(m.Right, b))
      {
        return true;
      }
      if (string.Equals(m.Left, b))
      {
        return string.Equals(m.Right, a);
      }
      return false;
    }), ir.Mutexes);
  }

  /// <summary>
  /// Each check below is computed in full before the verdict chain runs, so every result flag is
  /// filled in even when the verdict is settled by the first status test.
  /// </summary>
  [CompilationArgumentCounts(new int[] { 1, 1 })]
  internal static SandboxPromotionResult computeSandboxPromotion(ControlProjectIr ir, VerificationReport report)
  {
    // 1. Do the zone mutexes hold their capacity?
    FSharpSet<string> initFinSet = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc<IrWork, string>(delegate(IrWork w)
    {
      // Collects the ids of works flagged InitialFinished into a set, used below to tell which
      // edge groups can fire from the initial state.
      return w.Id;
    }), ListModule.Filter(FuncConvert.FromFunc<IrWork, bool>(delegate(IrWork w)
    {
      return w.InitialFinished;
    }), ir.Works)));
    // ra holds only if every zone mutex passes, and an empty zone list yields true. A capacity
    // below 1 fails the zone outright.
    bool ra = ListModule.ForAll<IrZoneMutex>(FuncConvert.FromFunc<IrZoneMutex, bool>((IrZoneMutex zm) =>
    {
      if (zm.Capacity < 1)
      {
        return false;
      }
      // A snapshot breaches the zone when more of its members are in phase "Going" than the
      // capacity allows. Members missing from the snapshot's phase map count as not going.
      // Example: capacity 1 with two members both Going gives 2 > 1, a breach.
      bool zoneOverlapsTraces = ListModule.Exists<ScanSnapshot>(FuncConvert.FromFunc<ScanSnapshot, bool>((ScanSnapshot snap) =>
      {
        // Filter zone members that are in the 'Going' phase
        var goingMembers = ListModule.Filter<string>(FuncConvert.FromFunc<string, bool>(m =>
        {
          FSharpOption<string> phaseOpt = MapModule.TryFind(m, snap.Phases);
          return phaseOpt != null && phaseOpt.Value == "Going";
        }), zm.Members);
        return goingMembers.Length > zm.Capacity;
      }), report.IrTrace);
      // When the IR trace has at least one snapshot, the trace alone decides the zone and the
      // static estimate below is skipped.
      if (report.IrTrace.TailOrNull != null)
      {
        return !zoneOverlapsTraces;
      }
      // With an empty trace, falls back to a static check. A member counts as active if some edge
      // group targets it, has at least one source, and all of its sources are initially finished
      // works.
      var activeMembers = ListModule.Filter<string>(FuncConvert.FromFunc<string, bool>(m =>
      {
        return ListModule.Exists<IrEdgeGroup>(FuncConvert.FromFunc<IrEdgeGroup, bool>(ed =>
        {
          if (!ListModule.Exists<EndpointItem>(FuncConvert.FromFunc<EndpointItem, bool>(t => string.Equals(t.Ref, m)), ed.Targets) || ed.Sources.TailOrNull == null)
            return false;
          return ListModule.ForAll<EndpointItem>(FuncConvert.FromFunc<EndpointItem, bool>(s => SetModule.Contains(s.Ref, initFinSet)), ed.Sources);
        }), ir.Edges);
      }), zm.Members);
      // Caps the member list at its first 16 entries before computing capacity. For example, 20
      // active members are cut to 16.
      var truncatedMembers = (activeMembers.Length > 16) ? ListModule.Take(16, activeMembers) : activeMembers;
      // The zone passes when the capacity computed from these members, with an empty second list,
      // does not exceed the declared capacity.
      int requiredCapacity = ArcCapacitySafe(ir, truncatedMembers, Microsoft.FSharp.Collections.FSharpList<string>.Empty);
      return requiredCapacity <= zm.Capacity;
    }), ir.ZoneMutexes);

    // 2. Any exact mutex hazard?
    bool ra_1 = ListModule.Exists<IrMutex>(FuncConvert.FromFunc<IrMutex, bool>(delegate(IrMutex m)
    {
      // A mutex whose two sides name the same non-blank work counts as a hazard by itself, without
      // consulting the trace.
      if (string.Equals(m.Left, m.Right))
      {
        return !string.IsNullOrWhiteSpace(m.Left);
      }
      return false;
    }), ir.Mutexes);
    bool tra;
    if (ra_1)
    {
      tra = true;
    }
    else
    {
      // Otherwise a hazard is any snapshot in which both sides of some mutex are in phase "Going".
      // An empty trace or an empty mutex list gives no hazard.
      tra = ListModule.Exists<ScanSnapshot>(FuncConvert.FromFunc<ScanSnapshot, bool>((ScanSnapshot snap) =>
      {
        return ListModule.Exists<IrMutex>(FuncConvert.FromFunc<IrMutex, bool>(delegate(IrMutex m)
        {
          FSharpOption<string> leftOpt = MapModule.TryFind(m.Left, snap.Phases);
          bool la;
          bool da;
          if (leftOpt != null)
          {
            FSharpOption<string> fsharpOption2 = leftOpt;
            da = string.Equals(fsharpOption2.Value, "Going");
          }
          else
          {
            da = false;
          }
          la = da;
          FSharpOption<string> rightOpt = MapModule.TryFind(m.Right, snap.Phases);
          bool ca;
          bool ba;
          if (rightOpt != null)
          {
            FSharpOption<string> fsharpOption3 = rightOpt;
            ba = string.Equals(fsharpOption3.Value, "Going");
          }
          else
          {
            ba = false;
          }
          ca = ba;
          var f = ca;
          if (la)
          {
            return f;
          }
          return false;
        }), ir.Mutexes);
      }), report.IrTrace);
    }
    // flag means the zones passed and no mutex hazard was found. It feeds mutexesHazardFree and
    // the verdict chain.
    bool flag = ra && !tra;

    // 3. Emit ST project and extract scan trace / token limits
    ControlProjectIr stProj = CodegenEngine.projectForPlcCodegen(ir);
    var workIdList = ListModule.Map(FuncConvert.FromFunc<IrWork, string>(delegate(IrWork w)
    {
      return w.Id;
    }), ListModule.Filter(FuncConvert.FromFunc<IrWork, bool>(delegate(IrWork w)
    {
      // Works whose flow name starts with the API boundary prefix are left out of the ST token
      // comparison.
      return !w.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal);
    }), stProj.Works));

    // Sets the upper bound on how many works may hold a positive token in one snapshot. It is at
    // least 1, so a project with no works still allows one.
    int maxAllowedTokens = Math.Max(ir.Works.Length, 1);
    // The IR trace counts as complete only if it is non-empty and every snapshot has a
    // non-negative exit count, no negative token value and at most maxAllowedTokens positive
    // tokens. Example: with 3 works, a snapshot holding 4 positive tokens fails.
    bool hasCompleteTrace = report.IrTrace.TailOrNull != null &&
      ListModule.ForAll<ScanSnapshot>(FuncConvert.FromFunc<ScanSnapshot, bool>(snap =>
        snap.ExitCount >= 0 && MapModule.ForAll(FuncConvert.FromFunc<string, int, bool>((string w, int v) => v >= 0), snap.Tokens) &&
        MapModule.Count(MapModule.Filter(FuncConvert.FromFunc<string, int, bool>((string key, int v) => v > 0), snap.Tokens)) <= maxAllowedTokens
      ), report.IrTrace);

    bool hasStTraceCorrect;
    if (hasCompleteTrace)
    {
      // An empty ST trace is accepted. A non-empty one must match the IR trace in length and then
      // agree with it snapshot by snapshot.
      if (report.StTrace.TailOrNull == null)
      {
        hasStTraceCorrect = true;
      }
      else if (report.StTrace.Length == report.IrTrace.Length)
      {
        hasStTraceCorrect = ListModule.ForAll2(
          FuncConvert.FromFunc<ScanSnapshot, ScanSnapshot, bool>((ScanSnapshot irSnap, ScanSnapshot stSnap) =>
          {
            // Each non-boundary work must have the same token entry in both snapshots. An entry
            // absent from both snapshots still matches, but one absent from only one snapshot does
            // not.
            return ListModule.ForAll<string>(FuncConvert.FromFunc<string, bool>(wid =>
              LanguagePrimitives.GenericEquality(
                MapModule.TryFind<string, int>(wid, irSnap.Tokens),
                MapModule.TryFind<string, int>(wid, stSnap.Tokens)
              )), workIdList);
          }), report.IrTrace, report.StTrace);
      }
      else
      {
        hasStTraceCorrect = false;
      }
    }
    else
    {
      hasStTraceCorrect = false;
    }

    bool h = report.FirstDivergence == null;
    // A null evidence status is treated as an empty string, so the StartsWith test below always
    // receives a non-null string.
    string str = report.EvidenceStatus;
    string str2;
    if (str != null)
    {
      str2 = str;
    }
    else
    {
      str2 = "";
    }
    // flag9 requires a positive scan count and scan period, and both traces holding exactly
    // ScansVerified snapshots. For example, 10 verified scans need 10 IR and 10 ST snapshots.
    bool flag9 = (report.ScansVerified > 0 && report.ScanPeriodMs > 0 && report.IrTrace.Length == report.ScansVerified) && report.StTrace.Length == report.ScansVerified;
    // flag10 means no divergence, a VERIFIED_PASS status and complete trace counts. It is reported
    // as both step2 and stFedCorrectly.
    bool flag10 = h && string.Equals(str2, "VERIFIED_PASS", StringComparison.Ordinal) && flag9;

    // 5. Result determination tree
    bool detectedForkRace = false;
    // The profile, the level, the fork-race flag and steps 3 to 5 are fixed values here, whatever
    // the input.
    string verProfile = "Ver01";
    string verLevel = "Ver01";
    bool step2 = flag10;
    bool step3 = false;
    bool step4 = false;
    bool step5 = false;
    bool zonesLogicOk = ra;
    bool mutexesHazardFree = flag;
    bool irFed = hasStTraceCorrect;
    bool stFedCorrectly = flag10;

    FSharpOption<int> divergenceScanOption;
    if (report.FirstDivergence != null)
    {
      // Only the scan index of the first divergence is passed on to the result.
      divergenceScanOption = FSharpOption<int>.Some(report.FirstDivergence.Value.Scan);
    }
    else
    {
      divergenceScanOption = null;
    }

    string verdict;
    // The checks run in order and the first match wins. Status problems outrank divergence,
    // divergence outranks trace completeness, and trace completeness outranks zone or mutex
    // hazards. The exact NOT_RUN_INPUTS_REQUIRED test must come before the general NOT_RUN prefix
    // test, or the prefix test would catch it first.
    if (string.Equals(str2, "NOT_RUN_INPUTS_REQUIRED", StringComparison.Ordinal))
    {
      verdict = "HELD_AT_VER01_INPUTS_REQUIRED";
    }
    else if (str2.StartsWith("NOT_RUN", StringComparison.Ordinal))
    {
      verdict = "HELD_AT_VER01_VERIFICATION_NOT_RUN";
    }
    else if (string.Equals(str2, "CANCELLED", StringComparison.Ordinal))
    {
      verdict = "HELD_AT_VER01_VERIFICATION_CANCELLED";
    }
    else if (!h)
    {
      verdict = "REJECTED_AT_VER01_VERIFY_ST_DIVERGENCE";
    }
    else if (!string.Equals(str2, "VERIFIED_PASS", StringComparison.Ordinal))
    {
      verdict = "HELD_AT_VER01_VERIFICATION_REQUIRED";
    }
    else if (!flag9)
    {
      verdict = "HELD_AT_VER01_INCOMPLETE_LOGICAL_TRACE";
    }
    else if (!ra || !flag)
    {
      verdict = "HELD_AT_VER01_LOGICAL_MUTEX_OR_ZONE_HAZARD";
    }
    else
    {
      // Even when every check passes, the verdict stays held pending further evidence. Every
      // branch of this chain yields a held or rejected verdict.
      verdict = "HELD_AT_VER01_SWEPT_GEOMETRY_PLC_HANDOVER_EVIDENCE_REQUIRED";
    }

    // The argument order must match the SandboxPromotionResult constructor. irFed carries the ST
    // token agreement result, which is false whenever the IR trace is incomplete.
    return new SandboxPromotionResult(
      detectedForkRace,
      verProfile,
      verLevel,
      step2,
      step3,
      step4,
      step5,
      zonesLogicOk,
      mutexesHazardFree,
      irFed,
      stFedCorrectly,
      divergenceScanOption,
      verdict);
  }
}
