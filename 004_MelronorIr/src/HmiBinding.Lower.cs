using System;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
  public static partial class HmiBinding
  {
    internal const string PlanSchema = "melronor-hmi-binding-plan/1";

    /// <summary>
    /// Lowers the authoring analysis, the document and its control IR to the operator binding plan:
    /// the Active APIs with their roles (command, shortcut, reset), the Passive APIs, the device
    /// units, the chosen controller (most production bindings, then most foreign calls), its
    /// buttons, observe lamps, manual rows, the control bar and the forbidden targets.
    /// </summary>
    public static HmiBindingPlan lower(AuthoringResult analysis, SdfDocument sdf, ControlProjectIr ir)
    {
      FSharpMap<string, IrWork> irByAuthoring = MapModule.OfList(ListModule.Map(IrWorkEntry.Instance, ir.Works));
      FSharpSet<string> apiCommandWorkIds = SetModule.OfList(ir.ApiCommandWorkIds);
      FSharpSet<string> called = SetModule.OfArray(ArrayModule.Collect(CallWorkIds.Instance, analysis.works));
      FSharpMap<string, string> callApiToWork = MapModule.OfArray(ArrayModule.Collect(CallPairs.Instance, analysis.works));
      FSharpSet<string> passiveSystems = SetModule.OfArray(ArrayModule.Map(FuncConvert.FromFunc((AuthoringSystem s) => s.id), ArrayModule.Filter(IsPassiveKind.Instance, analysis.systems)));
      FSharpSet<string> originFlowIds = SetModule.OfArray(ArrayModule.Map(FuncConvert.FromFunc((AuthoringFlow f) => f.id), ArrayModule.Filter(FuncConvert.FromFunc((AuthoringFlow f) => f.isOrigin), ArrayModule.Collect(FuncConvert.FromFunc((AuthoringSystem s) => s.flows), analysis.systems))));
      AuthoringEdge[] orderEdges = ArrayModule.Filter(IsNotMutexEdge.Instance, analysis.edges);
      FSharpList<HmiUnit> units = SeqModule.ToList(SeqModule.Collect<AuthoringSystem, System.Collections.Generic.IEnumerable<HmiUnit>, HmiUnit>(FuncConvert.FromFunc((AuthoringSystem s) => systemUnits(analysis, sdf, irByAuthoring, called, s, null)), ArrayModule.Filter(IsPassiveKind.Instance, analysis.systems)));
      // An API is an origin target when it returns its device unit to the return position.
      FSharpSet<string> originTargets = SetModule.OfList(ListModule.Map(UnitReturnKey.Instance, ListModule.Filter(UnitHasReturn.Instance, units)));
      FSharpList<SystemDecl> systems = sdf.Project.Systems;
      FSharpList<HmiApiBinding> activeApis = ListModule.Collect(FuncConvert.FromFunc((SystemDecl system) =>
        system.Kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer)
          ? ListModule.Map(FuncConvert.FromFunc((ApiDecl api) =>
            {
              string apiId = system.Name + "." + api.Name;
              string declaration = "api " + api.Name;
              string pattern = api.IsReset ? "reset" : (api.CommandRef != null ? "command" : "shortcut");
              HmiApiBinding empty = new HmiApiBinding(apiId, api.Name, system.Name, "active", pattern, "", "", "", "", "", "", api.TypeNameOpt == null ? "" : api.TypeNameOpt.Value, FSharpList<string>.Empty, FSharpList<string>.Empty, "", "", "", "", "", "", FSharpList<AuthoringInterlock>.Empty, declaration, "", false, "", false, true);
              if (api.IsReset)
              {
                return resetBinding(analysis, system, api, apiId, declaration, empty, null);
              }
              if (api.CommandRef != null)
              {
                return commandBinding(analysis, irByAuthoring, apiCommandWorkIds, originTargets, originFlowIds, callApiToWork, system, api, apiId, declaration, empty, null);
              }
              return shortcutBinding(analysis, sdf, irByAuthoring, apiCommandWorkIds, originTargets, originFlowIds, orderEdges, passiveSystems, callApiToWork, system, api, apiId, declaration, empty, null);
            }), system.Apis)
          : FSharpList<HmiApiBinding>.Empty), systems);
      // Candidates are the Active Systems that carry no HMI output of their own; ties keep
      // declaration order.
      FSharpList<string> candidates = ListModule.Map(SystemName.Instance, ListModule.Filter(IsActiveWithoutHmiOutput.Instance, systems));
      FSharpList<Tuple<int, string>> ranked = ListModule.SortBy(new ControllerRank(activeApis), ListModule.Indexed(candidates));
      string controller = ranked.IsEmpty ? "" : ranked.Head.Item2;
      FSharpList<HmiApiBinding> controllerApis = ListModule.Filter(new ApiOfController(controller), activeApis);
      FSharpOption<HmiApiBinding> start = findRole(controllerApis, "production") ?? findRole(controllerApis, "cycle");
      FSharpOption<HmiApiBinding> home = findRole(controllerApis, "homing");
      FSharpOption<HmiApiBinding> reset = findRole(controllerApis, "reset");
      FSharpList<HmiApiBinding> apis = ListModule.Map(new DecorateBinding(units, controller, start, home, reset), activeApis);
      FSharpList<HmiPassiveApi> passiveApis = ListModule.Collect(FuncConvert.FromFunc((SystemDecl system) =>
        passiveSystems.Contains(system.Name)
          ? ListModule.Map(FuncConvert.FromFunc((ApiDecl api) =>
            {
              FSharpOption<AuthoringWork> work = api.ShortcutRef == null ? null : workResolver(analysis, system.Name).Invoke(api.ShortcutRef.Value);
              FSharpOption<HmiUnit> unit = ListModule.TryFind(new UnitOfSystem(system), units);
              string side = unit == null ? "" : directionTag(unit.Value, api.Name);
              return new HmiPassiveApi(system.Name + "." + api.Name, api.Name, system.Name, work == null ? "" : work.Value.id, "passive", side, string.Equals(side, "") ? "" : system.Name + "." + side, ListModule.Map(ApiIdOf.Instance, ListModule.Filter(new CallsApi(system, api), apis)));
            }), system.Apis)
          : FSharpList<HmiPassiveApi>.Empty), systems);
      FSharpList<HmiApiBinding> controllerBindings = ListModule.Filter(new ApiOfController(controller), apis);
      FSharpList<HmiButton> buttons = ListModule.Append(
        ListModule.Map2(ButtonForApi.Instance, ListModule.Map(ApiIdOf.Instance, controllerBindings), controllerBindings),
        ListModule.OfArray(new[] { runtimeButton("SET_MODE", "SET_MODE"), runtimeButton("STOP", "STOP"), runtimeButton("ESTOP", "ESTOP") }));
      FSharpOption<SystemDecl> controllerDecl = ListModule.TryFind(FuncConvert.FromFunc((SystemDecl s) => string.Equals(s.Name, controller)), systems);
      FSharpList<HmiLamp> lamps = controllerDecl == null ? FSharpList<HmiLamp>.Empty : ListModule.Map(FuncConvert.FromFunc((ObserveDecl o) =>
        new HmiLamp(controller + "." + o.Name, isExternalObserve(o) ? "external_observe" : "observe", observeAddress(o), o.SourceExprOpt == null ? "" : o.SourceExprOpt.Value)), controllerDecl.Value.Observes);
      FSharpList<HmiManualRow> manualRows = ListModule.Collect(FuncConvert.FromFunc((HmiUnit u) =>
      {
        FSharpList<Tuple<string, string, string>> sides = ListModule.OfArray(new[] { Tuple.Create("ADV", u.AdvanceApi, u.AdvanceWork), Tuple.Create("RET", u.ReturnApi, u.ReturnWork), Tuple.Create("MID", u.MidApi, u.MidWork) });
        return ListModule.Map(FuncConvert.FromFunc((Tuple<string, string, string> side) =>
        {
          string row = u.Device + "." + side.Item1;
          FSharpOption<HmiApiBinding> manual = ListModule.TryFind(new IsManualInRow(row), apis);
          string status = u.IsAnalog ? "not_applicable" : (manual != null ? "bound" : "unbound");
          string reason = u.IsAnalog ? "analog units have no manual direction" : (manual != null ? "" : "no manual Active API targets this direction");
          return new HmiManualRow(row, u.Device, side.Item1, side.Item2, side.Item2, side.Item3, manual == null ? "" : manual.Value.ApiId, manual == null ? "" : manual.Value.JogMode, status, reason);
        }), ListModule.Filter(FuncConvert.FromFunc((Tuple<string, string, string> side) => !string.Equals(side.Item2, "")), sides));
      }), units);
      FSharpList<HmiControlBarBinding> controlBar = ListModule.Map(FuncConvert.FromFunc((Tuple<string, string> tag) =>
      {
        FSharpOption<HmiApiBinding> bound = ListModule.TryFind(FuncConvert.FromFunc((HmiApiBinding a) => string.Equals(a.ControlBar, tag.Item2)), apis);
        return bound != null ? new HmiControlBarBinding(tag.Item1, tag.Item2, "api", bound.Value.ApiId) : new HmiControlBarBinding(tag.Item1, tag.Item2, "runtime", tag.Item1);
      }), controlTags);
      FSharpList<HmiPlanCheck> checks = string.Equals(controller, "")
        ? FSharpList<HmiPlanCheck>.Cons(new HmiPlanCheck("warning", "HMI-W001_NO_CONTROLLER", "no Active System without HMI output can be the controller"), FSharpList<HmiPlanCheck>.Empty)
        : ListModule.Map(FuncConvert.FromFunc((string other) => new HmiPlanCheck("info", "HMI-I001_OTHER_ACTIVE_SYSTEM", "Active System " + other + " is not the panel controller " + controller)), ListModule.Filter(new IsNotController(controller), candidates));
      return new HmiBindingPlan(PlanSchema, analysis.projectName, analysis.sourceHash, controller, apis, passiveApis, units, buttons, lamps, manualRows, controlBar, forbiddenTargets, checks);
    }
  }

  internal static partial class h
  {
    internal static class xc
    {
      /// <summary>The operator control bar: each button with the Active API tag that can bind it.</summary>
      internal static readonly FSharpList<Tuple<string, string>> czs = ListModule.OfArray(new[]
      {
        Tuple.Create("CYCLE_START", "START"),
        Tuple.Create("ORIGIN_RETURN", "ORIGIN_RETURN"),
        Tuple.Create("ALARM_RESET", "ALARM_RESET"),
      });
    }
  }
}
