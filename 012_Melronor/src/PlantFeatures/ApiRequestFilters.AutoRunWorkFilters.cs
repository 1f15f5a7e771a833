/*
 * Small F# function objects that filter and select over works, HMI units, calls and operator
 * requests, and that scan interlocks, for deciding what may run automatically. Most hold a shared
 * OperatorSession in the field @this, sometimes with sets of ids, devices or flow names fixed when
 * they are built. Invoke reads session state such as phases, maps and modes, and none of these
 * classes assigns to the session. A selector returns null for F# None when nothing matches, so
 * list helpers such as TryPick and Exists can skip or stop on it. The interlock scanners all pass
 * work, interlock pairs to ApiRequestFilters.EvaluateInterlock, and CallSpecInterlockFinder chains
 * them across a call spec and its target work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using Melronor.Runtime;

namespace PlantFeatures
{
  internal static partial class ApiRequestFilters
  {
    internal sealed partial class StopTermLabel : FSharpFunc<OperatorStopTerm, string>
    {
      /// <summary>
      /// Builds a label from the "%s is %s" format filled with the term and a status word, through
      /// the curried lifter. The second word is "unmeasured" only when kind equals "unmeasured"
      /// exactly; any other kind, including null, gives "false". For example term "P1" with kind
      /// "unmeasured" gives "P1 is unmeasured", and with kind "open" gives "P1 is false".
      /// </summary>
      public override string Invoke(OperatorStopTerm t)
      {
        FSharpFunc<string, FSharpFunc<string, string>> a = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s is %s"));
        var b = new ApiRequestFilters.CurriedStringLifter(a);
        return FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)b, t.term, (string.Equals(t.kind, "unmeasured") ? "unmeasured" : "false"));
      }

      /// <summary>
      /// Holds no state, so one shared instance serves every caller.
      /// </summary>
      internal static readonly ApiRequestFilters.StopTermLabel Instance = new ApiRequestFilters.StopTermLabel();
    }

    [Serializable]
    internal sealed class DisplayedIdLookup : FSharpFunc<IrWork, string>
    {
        internal DisplayedIdLookup(OperatorSession @this)
        {
            this.@this = @this;
        }

      public OperatorSession @this;

      /// <summary>
      /// Looks the work id up in the session's displayedId map and falls back to the raw id when
      /// there is no entry. For example with displayedId mapping "W7" to "Press-1", work "W7" shows
      /// "Press-1", and an unmapped "W8" shows "W8".
      /// </summary>
      public override string Invoke(IrWork w)
      {
        FSharpOption<string> a = MapModule.TryFind<string, string>(w.Id, this.@this.displayedId);
        if (a != null)
        {
          return a.Value;
        }
        return w.Id;
      }
    }

    [Serializable]
    internal sealed class FaultedWorkFilter : FSharpFunc<IrWork, bool>
    {
        internal FaultedWorkFilter(OperatorSession @this)
        {
            this.@this = @this;
        }

      public OperatorSession @this;

      /// <summary>
      /// True when the session reports this work id as faulted.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        return this.@this.faulted(w.Id);
      }
    }

    [Serializable]
    internal sealed class OriginUnitFilter : FSharpFunc<HmiUnit, bool>
    {
        internal OriginUnitFilter(OperatorSession @this)
        {
            this.@this = @this;
        }

      public OperatorSession @this;

      /// <summary>
      /// True when the session reports the unit as at its origin.
      /// </summary>
      public override bool Invoke(HmiUnit u)
      {
        return this.@this.unitAtOrigin(u);
      }
    }

    [Serializable]
    internal sealed class ControllerFlowNameSelector : FSharpFunc<IrWork, FSharpOption<string>>
    {
        internal ControllerFlowNameSelector(OperatorSession @this, HmiApiBinding api)
        {
            this.@this = @this;
            this.api = api;
        }

      public OperatorSession @this;

      public HmiApiBinding api;

      /// <summary>
      /// Yields the work's flow name only when all of these hold: the work is in the active system
      /// named by the plan's controller, it is not an origin work, its flow name is not empty, that
      /// flow differs from the bound API's flow, and the work's phase is Going. The phase lookup
      /// runs only after the cheaper checks pass.
      /// </summary>
      public override FSharpOption<string> Invoke(IrWork w)
      {
        SystemKind a = w.SystemKind;
        SystemKind b = SystemKind.ActiveSystem;
        bool flag;
        if (a.Equals(b, LanguagePrimitives.GenericEqualityComparer) && string.Equals(w.SystemName, this.@this.plan.Controller) && !w.IsOriginWork && !string.Equals(w.FlowName, "") && !string.Equals(w.FlowName, this.api.Flow))
        {
          Phase a2 = this.@this.phase(w.Id);
          Phase a3 = Phase.Going;
          flag = a2.Equals(a3, LanguagePrimitives.GenericEqualityComparer);
        }
        else
        {
          // Any failed precondition leaves the result as None without reading the phase.
          flag = false;
        }
        if (flag)
        {
          return FSharpOption<string>.Some(w.FlowName);
        }
        return null;
      }
    }

    [Serializable]
    internal sealed class OwnWorkSystemSelector : FSharpFunc<MilsCall, FSharpOption<string>>
    {
        internal OwnWorkSystemSelector(OperatorSession @this, FSharpSet<string> ownWorkIds)
        {
            this.@this = @this;
            this.ownWorkIds = ownWorkIds;
        }

      public OperatorSession @this;

      public FSharpSet<string> ownWorkIds;

      /// <summary>
      /// For a call whose caller is one of ownWorkIds, yields the system name of the called target
      /// work. It yields None when the caller is not listed or the target name is not a key of
      /// worksById.
      /// </summary>
      public override FSharpOption<string> Invoke(MilsCall c)
      {
        if (ownWorkIds.Contains(c.callerName))
        {
          FSharpOption<IrWork> a = MapModule.TryFind<string, IrWork>(c.targetName, this.@this.worksById);
          FSharpOption<IrWork> b;
          if (a != null)
          {
            b = a;
          }
          else
          {
            return null;
          }
          IrWork a2 = b.Value;
          return FSharpOption<string>.Some(a2.SystemName);
        }
        return null;
      }
    }

    [Serializable]
    internal sealed class GoingOtherFlowWorkSelector : FSharpFunc<IrWork, FSharpOption<string>>
    {
        internal GoingOtherFlowWorkSelector(OperatorSession @this, FSharpSet<string> goingOtherFlowNames)
        {
            this.@this = @this;
            this.goingOtherFlowNames = goingOtherFlowNames;
        }

      public OperatorSession @this;

      public FSharpSet<string> goingOtherFlowNames;

      /// <summary>
      /// Yields the work id, not the flow name, for active-system works of the controller whose
      /// flow is in goingOtherFlowNames. This set can be built by collecting results of
      /// ControllerFlowNameSelector.
      /// </summary>
      public override FSharpOption<string> Invoke(IrWork w)
      {
        SystemKind a = w.SystemKind;
        SystemKind b = SystemKind.ActiveSystem;
        bool flag;
        if (a.Equals(b, LanguagePrimitives.GenericEqualityComparer) && string.Equals(w.SystemName, this.@this.plan.Controller))
        {
          flag = this.goingOtherFlowNames.Contains(w.FlowName);
        }
        else
        {
          flag = false;
        }
        if (flag)
        {
          return FSharpOption<string>.Some(w.Id);
        }
        return null;
      }
    }

    [Serializable]
    internal sealed class OtherWorkSystemSelector : FSharpFunc<MilsCall, FSharpOption<string>>
    {
        internal OtherWorkSystemSelector(OperatorSession @this, FSharpSet<string> otherWorkIds)
        {
            this.@this = @this;
            this.otherWorkIds = otherWorkIds;
        }

      public OperatorSession @this;

      public FSharpSet<string> otherWorkIds;

      /// <summary>
      /// Same lookup as OwnWorkSystemSelector but keyed on otherWorkIds. A caller unknown to the
      /// set or a target missing from worksById gives None.
      /// </summary>
      public override FSharpOption<string> Invoke(MilsCall c)
      {
        if (otherWorkIds.Contains(c.callerName))
        {
          FSharpOption<IrWork> a = MapModule.TryFind<string, IrWork>(c.targetName, this.@this.worksById);
          FSharpOption<IrWork> b;
          if (a != null)
          {
            b = a;
          }
          else
          {
            return null;
          }
          IrWork a2 = b.Value;
          return FSharpOption<string>.Some(a2.SystemName);
        }
        return null;
      }
    }

    [Serializable]
    internal sealed class OtherDeviceUnitFilter : FSharpFunc<HmiUnit, bool>
    {
        internal OtherDeviceUnitFilter(OperatorSession @this, FSharpSet<string> ownDevices, FSharpSet<string> otherDevices)
        {
            this.@this = @this;
            this.ownDevices = ownDevices;
            this.otherDevices = otherDevices;
        }

      public OperatorSession @this;

      public FSharpSet<string> ownDevices;

      public FSharpSet<string> otherDevices;

      /// <summary>
      /// Accepts a unit in three ways, tried in order: its device belongs only to otherDevices and
      /// not to ownDevices; or its device is in otherDevices, it has no return work (empty string)
      /// and its advance work is in phase Going; or else the session says it is at its origin. A
      /// device in both sets fails the first test but can still pass the second.
      /// </summary>
      public override bool Invoke(HmiUnit u)
      {
        bool flag;
        if (otherDevices.Contains(u.Device))
        {
          flag = !ownDevices.Contains(u.Device);
        }
        else
        {
          flag = false;
        }
        if (flag)
        {
          return true;
        }
        // An empty ReturnWork marks a unit with no return work, so only its advance phase can show
        // that it is moving.
        if (otherDevices.Contains(u.Device) && string.Equals(u.ReturnWork, ""))
        {
          Phase a = this.@this.phaseOf(u.AdvanceWork);
          Phase a2 = Phase.Going;
          if (a.Equals(a2, LanguagePrimitives.GenericEqualityComparer))
          {
            return true;
          }
        }
        return this.@this.unitAtOrigin(u);
      }
    }

    [Serializable]
    internal sealed class LiveRequestFilter : FSharpFunc<OperatorRequest, bool>
    {
        internal LiveRequestFilter(OperatorSession @this)
        {
            this.@this = @this;
        }

      public OperatorSession @this;

      public override bool Invoke(OperatorRequest request)
      {
        // Defers to the session's own test of whether the request is live.
        return this.@this.live(request);
      }
    }

    [Serializable]
    internal sealed class RunningOrHeldRequestFilter : FSharpFunc<OperatorRequest, bool>
    {
      internal static readonly ApiRequestFilters.RunningOrHeldRequestFilter Instance = new ApiRequestFilters.RunningOrHeldRequestFilter();

      internal RunningOrHeldRequestFilter()
      {
      }

      /// <summary>
      /// Accepts status "RUNNING" or "HELD"; string.Equals is ordinal and case sensitive, so
      /// "running" is rejected.
      /// </summary>
      public override bool Invoke(OperatorRequest r)
      {
        if (!string.Equals(r.StatusField, "RUNNING"))
        {
          return string.Equals(r.StatusField, "HELD");
        }
        return true;
      }
    }

    [Serializable]
    internal sealed class RunningRequestFilter : FSharpFunc<OperatorRequest, bool>
    {
      internal static readonly ApiRequestFilters.RunningRequestFilter Instance = new ApiRequestFilters.RunningRequestFilter();

      internal RunningRequestFilter()
      {
      }

      public override bool Invoke(OperatorRequest r)
      {
        // Accepts only the exact status "RUNNING".
        return string.Equals(r.StatusField, "RUNNING");
      }
    }

    [Serializable]
    internal sealed class RoundWorksSelector : FSharpFunc<OperatorRequest, FSharpList<string>>
    {
      /// <summary>
      /// No constructor sets this field; whoever builds the object must assign it before Invoke, or
      /// the call fails on null.
      /// </summary>
      public OperatorSession @this;

      /// <summary>
      /// Maps a request to the work ids the session lists for the request's API binding.
      /// </summary>
      public override FSharpList<string> Invoke(OperatorRequest r)
      {
        return this.@this.roundWorks(r.apiField);
      }
    }

    [Serializable]
    internal sealed class RoundWorksLister : FSharpFunc<OperatorRequest, FSharpList<string>>
    {
      /// <summary>
      /// Same as RoundWorksSelector: it must be assigned before use.
      /// </summary>
      public OperatorSession @this;

      public override FSharpList<string> Invoke(OperatorRequest r)
      {
        return this.@this.roundWorks(r.apiField);
      }
    }

    [Serializable]
    internal sealed class HomingRoleRequestFilter : FSharpFunc<OperatorRequest, bool>
    {
      internal static readonly ApiRequestFilters.HomingRoleRequestFilter Instance = new ApiRequestFilters.HomingRoleRequestFilter();

      internal HomingRoleRequestFilter()
      {
      }

      public override bool Invoke(OperatorRequest r)
      {
        // Matches requests whose bound API has role "homing", compared exactly.
        return string.Equals(r.apiField.Role, "homing");
      }
    }

    [Serializable]
    internal sealed partial class PendingPassiveWorkFilter : FSharpFunc<IrWork, bool>
    {
        internal PendingPassiveWorkFilter(OperatorSession @this)
        {
            this.@this = @this;
        }

      public OperatorSession @this;

      /// <summary>
      /// A passive work counts as pending when its state entry has not finished its initial run and
      /// already has a positive exec id. A finished work, or one with exec id 0, is not pending.
      /// </summary>
      public override bool Invoke(IrWork pw)
      {
        bool flag;
        if (!this.@this.mils.state.works[pw.Id].initialFinishedFlag)
        {
          flag = this.@this.mils.state.works[pw.Id].execIdValue > 0;
        }
        else
        {
          flag = false;
        }
        return flag;
      }
    }

    /// <summary>
    /// Decides whether the work with a given id may run now. The caller must fill every field
    /// before Invoke, since there is no constructor.
    /// </summary>
    [Serializable]
    internal sealed class WorkAutoRunPredicate : FSharpFunc<string, bool>
    {
      public OperatorSession @this;

      public FSharpSet<string> starts;

      public FSharpSet<string> activeOwnedWorks;

      public HashSet<Tuple<string, string>> activeCalledPassiveFlows;

      public FSharpSet<string> activeHomingWorks;

      public bool effectiveAutoRun;

      /// <summary>
      /// Estop suspension always wins and blocks the work. An id missing from worksById is allowed.
      /// </summary>
      public override bool Invoke(string wid)
      {
        if (this.@this.estopSuspendedWorks.Contains(wid))
        {
          return false;
        }
        FSharpOption<IrWork> a = MapModule.TryFind<string, IrWork>(wid, this.@this.worksById);
        if (a == null)
        {
          return true;
        }
        IrWork a3 = a.Value;
        // Passive works have their own rules and never reach the mode check below.
        if (a3.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer))
        {
          // The passive gate only applies when auto run is off, no model preview is active, and
          // the work is neither owned by an active request nor a start. Otherwise the work is
          // allowed at the closing return true.
          if (!this.effectiveAutoRun && !this.@this.modelPreviewActive && !this.activeOwnedWorks.Contains(wid) && !this.starts.Contains(wid))
          {
            bool flag;
            // A passive flow already called by an active request lets the work run. An empty flow
            // name never matches that set.
            if (!string.Equals(a3.FlowName, ""))
            {
              Tuple<string, string> item = new Tuple<string, string>(a3.SystemName, a3.FlowName);
              flag = this.activeCalledPassiveFlows.Contains(item);
            }
            else
            {
              flag = false;
            }
            if (!flag)
            {
              Phase b2 = this.@this.mils.state.works[wid].phaseValue;
              Phase a4 = Phase.Ready;
              // A Ready passive work may start only if some work in the same system and flow is
              // pending, as PendingPassiveWorkFilter tests. With no entry for that system and flow
              // it is blocked. A passive work in any other phase falls through and is allowed.
              if (b2.Equals(a4, LanguagePrimitives.GenericEqualityComparer))
              {
                Tuple<string, string> item2 = new Tuple<string, string>(a3.SystemName, a3.FlowName);
                FSharpOption<FSharpList<IrWork>> c = MapModule.TryFind<Tuple<string, string>, FSharpList<IrWork>>(item2, this.@this.passiveWorksBySysFlow);
                if (c != null)
                {
                  FSharpOption<FSharpList<IrWork>> a5 = c;
                  return ListModule.Exists<IrWork>(new PendingPassiveWorkFilter(this.@this), a5.Value);
                }
                return false;
              }
            }
          }
          return true;
        }
        // For active works, a mode mapped for this work must equal the session's current mode. For
        // example with workMode mapping "W3" to "manual" and session mode "auto", W3 is rejected.
        // An unmapped work passes.
        FSharpOption<string> d = MapModule.TryFind<string, string>(wid, this.@this.workMode);
        bool flag2;
        if (d != null)
        {
          FSharpOption<string> a7 = d;
          flag2 = string.Equals(a7.Value, this.@this.mode);
        }
        else
        {
          flag2 = true;
        }
        if (!flag2)
        {
          return false;
        }
        // Explicit starts run regardless of ownership or auto run.
        if (this.starts.Contains(wid))
        {
          return true;
        }
        // Origin works run only for an active homing request or under model preview.
        if (a3.IsOriginWork)
        {
          if (this.activeHomingWorks.Contains(wid))
          {
            bool flag3 = true;
            return flag3;
          }
          return this.@this.modelPreviewActive;
        }
        // Remaining works run when owned by an active request or when auto run is in effect;
        // otherwise only model preview allows them.
        if (!this.activeOwnedWorks.Contains(wid) && !this.effectiveAutoRun)
        {
          return this.@this.modelPreviewActive;
        }
        return true;
      }
    }

    [Serializable]
    internal sealed class AbortedOrFaultedFilter : FSharpFunc<IrWork, bool>
    {
      public OperatorSession @this;

      public FSharpSet<string> aborts;

      /// <summary>
      /// True only for works that are faulted and not already in aborts. A work listed in aborts
      /// yields false without asking the session.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        bool flag;
        if (!this.aborts.Contains(w.Id))
        {
          flag = this.@this.faulted(w.Id);
        }
        else
        {
          flag = false;
        }
        return flag;
      }
    }

    [Serializable]
    internal sealed class ArgumentApplier : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerHidden]
      [DebuggerStepThrough]
      internal ArgumentApplier(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerHidden]
      [DebuggerStepThrough]
      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class CurriedApplier : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerHidden]
      [DebuggerStepThrough]
      internal CurriedApplier(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Inner = clo1;
      }

      [DebuggerHidden]
      [DebuggerStepThrough]
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = this.Inner.Invoke(arg10);
        return new ApiRequestFilters.ArgumentApplier(clo2);
      }
    }

    [Serializable]
    internal sealed class InterlockScanner : OptimizedClosures.FSharpFunc<IrWork, IrInterlockSpec, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>
    {
        internal InterlockScanner(OperatorSession @this, MilsScanInput input)
        {
            this.@this = @this;
            this.input = input;
        }

      public OperatorSession @this;

      public MilsScanInput input;

      /// <summary>
      /// Two-argument form for curried calls; the result comes from EvaluateInterlock with the
      /// captured session and scan input.
      /// </summary>
      public override FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> Invoke(IrWork sw, IrInterlockSpec ilk)
      {
        return ApiRequestFilters.EvaluateInterlock(this.@this, this.input, sw, ilk);
      }
    }

    [Serializable]
    internal sealed class TupledInterlockScanner : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>
    {
        internal TupledInterlockScanner(OperatorSession @this, MilsScanInput input)
        {
            this.@this = @this;
            this.input = input;
        }

      public OperatorSession @this;

      public MilsScanInput input;

      /// <summary>
      /// Tuple form of InterlockScanner for lists of work, interlock pairs.
      /// </summary>
      public override FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
      {
        IrWork a = tupledArg.Item1;
        IrInterlockSpec b = tupledArg.Item2;
        return ApiRequestFilters.EvaluateInterlock(this.@this, this.input, a, b);
      }
    }

    [Serializable]
    internal sealed class TargetWorkMatcher : FSharpFunc<IrWork, bool>
    {
      public IrCallSpec CallSpec;

      [DebuggerHidden]
      [DebuggerStepThrough]
      internal TargetWorkMatcher(IrCallSpec cb)
      {
        this.CallSpec = cb;
      }

      [DebuggerHidden]
      [DebuggerStepThrough]
      public override bool Invoke(IrWork tw)
      {
        bool flag;
        if (!string.Equals(tw.Id, this.CallSpec.TargetWorkId) && !string.Equals(tw.QualifiedId, this.CallSpec.TargetWorkId))
        {
          if (string.Equals(tw.SystemName, this.CallSpec.TargetSystemName))
          {
            flag = string.Equals(tw.SourceName, this.CallSpec.TargetWorkId);
          }
          else
          {
            flag = false;
          }
        }
        else
        {
          flag = true;
        }
        return flag;
      }
    }

    [Serializable]
    internal sealed partial class InterlockClauseScanner : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>
    {
        internal InterlockClauseScanner(OperatorSession @this, MilsScanInput input)
        {
            this.@this = @this;
            this.input = input;
        }

      public OperatorSession @this;

      public MilsScanInput input;

      /// <summary>
      /// Behaves the same as TupledInterlockScanner and is used by CallSpecInterlockFinder.
      /// </summary>
      public override FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
      {
        IrWork a = tupledArg.Item1;
        IrInterlockSpec b = tupledArg.Item2;
        return ApiRequestFilters.EvaluateInterlock(this.@this, this.input, a, b);
      }
    }

    [Serializable]
    internal sealed class CallSpecInterlockFinder : FSharpFunc<IrCallSpec, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>
    {
        internal CallSpecInterlockFinder(OperatorSession @this, IrWork work, MilsScanInput input, FSharpFunc<IrWork, FSharpFunc<IrInterlockSpec, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>> checkInterlockClause)
        {
            this.@this = @this;
            this.work = work;
            this.input = input;
            this.checkInterlockClause = checkInterlockClause;
        }

      public OperatorSession @this;

      public IrWork work;

      public MilsScanInput input;

      public FSharpFunc<IrWork, FSharpFunc<IrInterlockSpec, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>> checkInterlockClause;

      /// <summary>
      /// Looks for the first interlock hit for a call spec in two stages. First each interlock on
      /// the call itself is checked against the captured work, and the first Some is returned. Only
      /// if none hits does it search ir.Works in list order for the call's target work with
      /// TargetWorkMatcher. It then scans that work's effective interlocks, reporting the first hit
      /// from that list. No target work gives None.
      /// </summary>
      public override FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> Invoke(IrCallSpec cb)
      {
        FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> a;
        // Partial application fixes the work, so TryPick feeds only each IrInterlockSpec.
        a = ListModule.TryPick<IrInterlockSpec, Tuple<string, string, FSharpList<OperatorStopTerm>>>(this.checkInterlockClause.Invoke(this.work), cb.Interlocks);
        FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> a2;
        if (a != null)
        {
          a2 = a;
          return FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>.Some(a2.Value);
        }
        FSharpList<IrWork> works = this.@this.ir.Works;
        FSharpOption<IrWork> b = ListModule.TryFind<IrWork>(new ApiRequestFilters.TargetWorkMatcher(cb), works);
        if (b != null)
        {
          FSharpOption<IrWork> a3 = b;
          IrWork a4 = a3.Value;
          FSharpFunc<Tuple<IrWork, IrInterlockSpec>, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>> bind = new ApiRequestFilters.InterlockClauseScanner(this.@this, this.input);
          FSharpOption<FSharpList<Tuple<IrWork, IrInterlockSpec>>> c = MapModule.TryFind<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(a4.Id, this.@this.effectiveInterlocksByWorkId);
          FSharpList<Tuple<IrWork, IrInterlockSpec>> a5;
          if (c != null)
          {
            a5 = c.Value;
          }
          else
          {
            // A target work without effective interlocks is scanned as an empty list, so it yields
            // None instead of failing the lookup.
            a5 = FSharpList<Tuple<IrWork, IrInterlockSpec>>.Empty;
          }
          FSharpList<Tuple<IrWork, IrInterlockSpec>> inputList = a5;
          return ListModule.TryPick<Tuple<IrWork, IrInterlockSpec>, Tuple<string, string, FSharpList<OperatorStopTerm>>>(bind, inputList);
        }
        return null;
      }
    }

    [Serializable]
    internal sealed class PassiveWorkTest : FSharpFunc<string, bool>
    {
        internal PassiveWorkTest(OperatorSession @this)
        {
            this.@this = @this;
        }

      public OperatorSession @this;

      /// <summary>
      /// True only for ids in worksById whose system is passive; unknown ids count as not passive.
      /// </summary>
      public override bool Invoke(string id)
      {
        FSharpOption<IrWork> a = MapModule.TryFind<string, IrWork>(id, this.@this.worksById);
        FSharpOption<IrWork> a2;
        if (a != null)
        {
          a2 = a;
        }
        else
        {
          return false;
        }
        IrWork a3 = a2.Value;
        return a3.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer);
      }
    }

    [Serializable]
    internal sealed partial class ActiveTargetFilter : FSharpFunc<IrWork, bool>
    {
        /// <summary>
        /// Stores the session, the target work ids and the device name for use by Invoke.
        /// </summary>
        internal ActiveTargetFilter(OperatorSession @this, FSharpList<string> targets, string device)
        {
            this.@this = @this;
            this.targets = targets;
            this.device = device;
        }

      public OperatorSession @this;

      public FSharpList<string> targets;

      public string device;
    }
  }
}
