/*
 * Computes tick counts and step times for work calls while lowering, and resolves endpoint and
 * work references to identifiers. callChainTiming walks call bindings by call index, calls
 * resolveCallTicks for each call, and adds each call's own ticks to the largest result among its
 * successor branches. resolveCallTicks resolves one call to its system, scope and work, selects
 * the arrayed instance, and, when a linked work sits in the same scope, times the route from the
 * called work to that linked work. Each walk carries an immutable visited set so that cycles end
 * the recursion. Endpoint and work references are matched against local, system-qualified and
 * global maps in a fixed order, with the first match winning.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Linq;
using Melronor.Core;

namespace Melronor.Ir
{
    public static partial class IrLowering
    {
      /// <summary>
      /// Returns the ticks for one call. Resolution errors become exceptions, and every path that
      /// returns a value yields an int. Nested resolution sees the caller's visitedApis plus this
      /// call's API key.
      /// </summary>
      internal static int resolveCallTicks(SdfDocument sdf, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid, FSharpSet<string> visitedApis, string sysName, string flowName, string ownerUid, int callIndex, string apiRef)
      {
          // The flow name "root" stands for system-level scope, so it is passed as no flow.
          FSharpOption<string> flowOpt = string.Equals(flowName, "root") ? null : FSharpOption<string>.Some(flowName);
          var resolved = CoreEngine.resolveWorkCallReference(sdf, sysName, flowOpt, ownerUid, callIndex, apiRef);
          if (resolved.IsError)
          {
              string code = resolved.ErrorValue.Item1;
              string message = resolved.ErrorValue.Item2;
              // The third error field picks the exception type: unsupported call bindings throw
              // their own type, so callers can tell them apart from rvelteria failures.
              if (resolved.ErrorValue.Item3)
                  throw new CallBindingUnsupportedException(code, message);
              throw new InvalidOperationException(string.Concat(code, ": ", message));
          }

          SystemDecl system = resolved.ResultValue.Item1;
          FSharpOption<FlowDecl> flowDecl = resolved.ResultValue.Item2;
          WorkDecl work = resolved.ResultValue.Item3;
          FSharpOption<string> scopeOpt = resolved.ResultValue.Item4;
          FSharpOption<string> linkedRefOpt = resolved.ResultValue.Item5;

          // Documents whose language version is not "ds2/v2" stop here, before any scope, instance
          // or linked-work handling.
          if (!string.Equals(sdf.LanguageVersion, "ds2/v2"))
              return dlg(work);

          // The key joins system name, scope (an empty string when absent) and work uid. For
          // example, system "Cell", no scope and uid "w1" give "Cell||w1". Finding the key already
          // present means this API is being resolved again on the current path, so recursion stops
          // there.
          string apiKey = $"{system.Name}|{Operators.DefaultArg(scopeOpt, "")}|{work.Uid}";
          if (SetModule.Contains(apiKey, visitedApis))
              return dlg(work);
          FSharpSet<string> visitedWithApi = visitedApis.Add(apiKey);

          string scopeFlow = flowDecl == null ? "root" : flowDecl.Value.Name;

          FSharpList<WorkDecl> scopeWorks;
          FSharpList<CausalLink> scopeLinks;
          if (flowDecl != null)
          {
              FlowDecl flow = flowDecl.Value;
              // Unrolled works are used when the unroll produced any; otherwise the declared works
              // are used.
              scopeWorks = flow.UnrolledWorks.IsEmpty ? flow.Works : flow.UnrolledWorks;
              scopeLinks = flow.Links;
          }
          else
          {
              scopeWorks = system.UnrolledWorks.IsEmpty ? system.Works : system.UnrolledWorks;
              scopeLinks = system.Links;
          }
          // In an arrayed system the work is the instance the reference names ('Arm[1].Pick') or,
          // called from its own system, the caller's instance, as the call binding takes it; the
          // unroll recorded that instance's calls.
          FSharpOption<WorkDecl> caller = ListModule.TryFind(FuncConvert.FromFunc((WorkDecl w) => string.Equals(w.Uid, ownerUid)), ListModule.Append(system.UnrolledWorks, ListModule.Collect(FuncConvert.FromFunc((FlowDecl f) => f.UnrolledWorks), system.Flows)));
          string instance = string.Equals(system.Name, sysName) && caller != null ? CoreEngine.systemInstanceName(system, caller.Value) : CoreEngine.systemInstancePrefix(system, apiRef);
          // The work is swapped for the scope work whose name is the instance-qualified name.
          // ListModule.Find throws when no such work exists.
          if (!string.Equals(instance, system.Name))
              work = ListModule.Find(FuncConvert.FromFunc((WorkDecl w) => string.Equals(w.Name, CoreEngine.qualifyWorkName(instance, work.Name))), scopeWorks);

          FSharpOption<WorkDecl> linkedWork = null;
          // A linked reference counts only when it resolves without error to the same system and
          // the same flow scope, with "root" compared for system scope. Every other outcome leaves
          // linkedWork empty.
          if (linkedRefOpt != null)
          {
              var linked = CoreEngine.resolveCallReference(sdf, system.Name, FSharpOption<string>.None, true, linkedRefOpt.Value);
              if (linked.IsOk)
              {
                  SystemDecl linkedSystem = linked.ResultValue.Item1;
                  FSharpOption<FlowDecl> linkedFlow = linked.ResultValue.Item2;
                  if (string.Equals(linkedSystem.Name, system.Name))
                  {
                      string linkedFlowName = linkedFlow == null ? "root" : linkedFlow.Value.Name;
                      if (string.Equals(linkedFlowName, scopeFlow))
                          linkedWork = FSharpOption<WorkDecl>.Some(linked.ResultValue.Item3);
                  }
              }
          }

          // A linked work with the same uid as the called work is treated as if there were no
          // link.
          if (linkedWork != null && !string.Equals(linkedWork.Value.Uid, work.Uid))
          {
              WorkDecl target = linkedWork.Value;
              FSharpMap<string, WorkDecl> worksByKey = MapModule.OfList(
                  ListModule.Map<WorkDecl, Tuple<string, WorkDecl>>(WorkByName.Instance, scopeWorks));
              // Successor lists come from the scope links that pass IsNotExplicitReset. The link
              // pairs are grouped by their first element, and each group keeps its distinct second
              // elements.
              FSharpMap<string, FSharpList<string>> successorsByWork = MapModule.OfList(
                  ListModule.Map<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>(GroupToDistinctSeconds.Instance,
                      ListModule.GroupBy<Tuple<string, string>, string>(FirstOfStringPair.Instance,
                          ListModule.Collect<CausalLink, Tuple<string, string>>(CausalLinkPairs.Instance,
                              ListModule.Filter<CausalLink>(IsNotExplicitReset.Instance, scopeLinks)))));
              // The route search starts with its own empty visited set and the called work's name.
              // Whenever it returns a value, that value is the result.
              FSharpOption<int> viaLinks = dlq(sdf, system, visitedWithApi, scopeFlow, target, worksByKey, successorsByWork, incomingCallVirtualPolicyByTargetUid, SetModule.Empty<string>(), work.Name);
              if (viaLinks != null)
                  return viaLinks.Value;
              int actionTicks = actionDurationMs(work.Action);
              // With no route, the ticks are the sum of the two works' dlo values plus the action
              // duration, added as long and clamped. For example, 2,000,000,000 + 0 + 500,000,000
              // returns int.MaxValue.
              return (int)Math.Min((long)dlo(sdf, incomingCallVirtualPolicyByTargetUid, visitedWithApi, system.Name, scopeFlow, work) + actionTicks + dlo(sdf, incomingCallVirtualPolicyByTargetUid, visitedWithApi, system.Name, scopeFlow, target), int.MaxValue);
          }

          // This runs when there is no distinct linked work in the same scope.
          return dlo(sdf, incomingCallVirtualPolicyByTargetUid, visitedWithApi, system.Name, scopeFlow, work);
      }

      /// <summary>
      /// An exit role always resolves to "exit", whatever r is. Otherwise, for sysName "S" and r
      /// "A", the order is: "A" in localIdMap, then "S.A" in globalRefMap, then "A" in
      /// globalRefMap, then "A" itself if it is a known work id. When none matches, the result is
      /// none.
      /// </summary>
      internal static FSharpOption<string> tryResolveEndpointId(FSharpMap<string, string> globalRefMap, FSharpSet<string> allKnownWorkIds, string sysName, FSharpMap<string, string> localIdMap, EndpointRole role, string r)
      {
          if (role.Equals(EndpointRole.ExitRole))
              return FSharpOption<string>.Some("exit");
          FSharpOption<string> localId = MapModule.TryFind(r, localIdMap);
          if (localId != null)
              return FSharpOption<string>.Some(localId.Value);
          FSharpOption<string> qualifiedId = MapModule.TryFind($"{sysName}.{r}", globalRefMap);
          if (qualifiedId != null)
              return FSharpOption<string>.Some(qualifiedId.Value);
          FSharpOption<string> globalId = MapModule.TryFind(r, globalRefMap);
          if (globalId != null)
              return FSharpOption<string>.Some(globalId.Value);
          if (SetModule.Contains(r, allKnownWorkIds))
              return FSharpOption<string>.Some(r);
          return null;
      }

      internal static string resolveEndpointId(FSharpMap<string, string> globalRefMap, FSharpSet<string> allKnownWorkIds, string sysName, string prefix, FSharpMap<string, string> localIdMap, EndpointRole role, string reference)
      {
          FSharpOption<string> resolved = tryResolveEndpointId(globalRefMap, allKnownWorkIds, sysName, localIdMap, role, reference);
          if (resolved != null)
              return resolved.Value;
          // prefix is used only in this message. Throwing here means no partial edge or mutex is
          // built for an unresolved reference.
          throw new Ds2SyntaxException("DS2-E005",
              $"Unresolved work reference '{reference}' while lowering scope '{prefix}'; no partial edge or mutex was generated");
      }

      /// <summary>
      /// Returns (ticks, time) for the chain that starts at call index cIdx. An index that is
      /// already visited or has no binding gives (0, 0), which ends cycles and dangling successor
      /// links.
      /// </summary>
      internal static Tuple<int, long> callChainTiming(SdfDocument sdf, string sysName, string flowName, WorkDecl w, long dtStep, FSharpMap<int, CallBindingDecl> byIdx, FSharpMap<int, FSharpList<int>> succMap, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid, FSharpSet<int> visited, int cIdx)
      {
          if (SetModule.Contains(cIdx, visited))
              return Tuple.Create(0, 0L);
          FSharpOption<CallBindingDecl> found = MapModule.TryFind(cIdx, byIdx);
          if (found == null)
              return Tuple.Create(0, 0L);
          CallBindingDecl call = found.Value;

          // Each call starts API resolution with a fresh empty visited set, so API cycles are
          // tracked per call and not across the chain.
          int apiTicks = resolveCallTicks(sdf, incomingCallVirtualPolicyByTargetUid, SetModule.Empty<string>(), sysName, flowName, w.Uid, call.CallIndex, call.TargetRef);
          // A pulse action counts only when its duration is positive. Any other action contributes
          // 0.
          int pulseTicks = call.ActionOpt != null && call.ActionOpt.Value is ActionPolicy.ActionPulse pulse && pulse.durationMs > 0
              ? pulse.durationMs
              : 0;
          Tuple<int, int> deviceTiming = dlm(sdf, sysName, flowName, w.Uid, call);
          int deviceTicks = deviceTiming.Item1;
          int extraTicks = deviceTiming.Item2;
          // Own ticks are the largest of the API, pulse and device ticks, plus the extra ticks,
          // clamped to int. For example, api 100, pulse 250, device 200 and extra 10 give 260.
          int ownTicks = (int)Math.Min((long)Math.Max(Math.Max(apiTicks, pulseTicks), deviceTicks) + extraTicks, int.MaxValue);

          FSharpOption<FSharpList<int>> successorsOpt = MapModule.TryFind(cIdx, succMap);
          FSharpList<int> successors = successorsOpt == null ? FSharpList<int>.Empty : successorsOpt.Value;
          // Tail ticks are computed only for calls that have successors. A call that ends the
          // chain adds none.
          int tailTicks = successors.IsEmpty
              ? 0
              : dlp(sdf, incomingCallVirtualPolicyByTargetUid, sysName, flowName, w.Uid, call.CallIndex, call.TargetRef, call.ActionOpt);

          int nextTicks = 0;
          long nextTime = 0L;
          if (!successors.IsEmpty)
          {
              // Only descendants of this call see it as visited. Sibling branches get the same
              // set, so a successor reached through two branches is timed in each.
              FSharpSet<int> visitedHere = visited.Add(cIdx);
              FSharpList<Tuple<int, long>> branches = ListModule.Map(
                  FuncConvert.FromFunc<int, Tuple<int, long>>(next => callChainTiming(sdf, sysName, flowName, w, dtStep, byIdx, succMap, incomingCallVirtualPolicyByTargetUid, visitedHere, next)),
                  successors);
              // The maximum ticks and the maximum time are taken separately, so the two values can
              // come from different branches.
              nextTicks = ListModule.Max(ListModule.Map(FuncConvert.FromFunc<Tuple<int, long>, int>(b => b.Item1), branches));
              nextTime = ListModule.Max(ListModule.Map(FuncConvert.FromFunc<Tuple<int, long>, long>(b => b.Item2), branches));
          }

          // A call with no own ticks still takes one dtStep.
          long startTime = ownTicks > 0 ? dlu(dtStep, ownTicks) + dtStep : dtStep;
          long totalTime = startTime + dlu(dtStep, tailTicks) + nextTime;
          // The tick sum is clamped to int, but the time total stays an unclamped long.
          return Tuple.Create((int)Math.Min((long)ownTicks + tailTicks + nextTicks, int.MaxValue), totalTime);
      }

      /// <summary>
      /// Wraps the arguments in an apj instance, which is returned as a function from a string to a
      /// (ticks, time) pair.
      /// </summary>
      internal static FSharpFunc<string, Tuple<int, long>> flowCallChainTiming(SdfDocument sdf, string sysName, string flowName, WorkDecl w, long dtStep, FSharpList<Tuple<string, string>> callEdges, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid, FSharpSet<string> visited) =>
          new apj(sdf, sysName, flowName, w, dtStep, callEdges, incomingCallVirtualPolicyByTargetUid, visited);

      /// <summary>
      /// For sysName "S" and r "X.Y", the order is: "S.Y" in globalRefMap, then "X.Y" as a work id,
      /// then "X.Y" in globalRefMap, then "Y" as a work id. A mapped id is accepted only when
      /// worksById contains it.
      /// </summary>
      internal static FSharpOption<string> tryResolveWorkId(FSharpMap<string, string> globalRefMap, FSharpMap<string, IrWork> worksById, string sysName, string r, Unit unitVar)
      {
          FSharpOption<string> viaSystem = null;
          if (r.Contains("."))
          {
              var parts = r.Split('.');
              string prefix = parts[parts.Length - 1];
              FSharpOption<string> mapped = MapModule.TryFind($"{sysName}.{prefix}", globalRefMap);
              if (mapped != null && worksById.ContainsKey(mapped.Value))
                  viaSystem = FSharpOption<string>.Some(mapped.Value);
          }
          if (viaSystem != null)
              return FSharpOption<string>.Some(viaSystem.Value);

          if (worksById.ContainsKey(r))
              return FSharpOption<string>.Some(r);

          FSharpOption<string> direct = MapModule.TryFind(r, globalRefMap);
          if (direct != null && worksById.ContainsKey(direct.Value))
              return FSharpOption<string>.Some(direct.Value);

          if (r.Contains("."))
          {
              var segments = r.Split('.');
              string suffix = segments[segments.Length - 1];
              return worksById.ContainsKey(suffix) ? FSharpOption<string>.Some(suffix) : null;
          }
          return null;
      }

      /// <summary>
      /// Fixes the maps and system name so that references can be resolved one string at a time.
      /// </summary>
      internal static FSharpFunc<string, FSharpOption<string>> workIdResolver(FSharpMap<string, string> globalRefMap, FSharpMap<string, IrWork> worksById, string sysName) =>
          FuncConvert.FromFunc<string, FSharpOption<string>>(r => tryResolveWorkId(globalRefMap, worksById, sysName, r, null));

      /// <summary>
      /// True when no reason equals "DynamicActionReplace". An empty list also gives true.
      /// </summary>
      internal static bool noDynamicActionReplace(FSharpList<string> reasons) => ListModule.ForAll(FuncConvert.FromFunc<string, bool>((a) => a != "DynamicActionReplace"), reasons);
    }
}
