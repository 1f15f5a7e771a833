/*
 * Plans probe scans for a control project: it walks reachable works, packs groups of API rounds
 * into a bounded scan schedule, queues follow-up verify runs, and trims or reads host JSON.
 * ScheduleFiniteGroups drives TryScheduleGroup, and both mutate state the caller owns: the
 * schedule object, the planned, plannedGroups and unscheduled lists, and the scan cursor ref.
 * Groups are therefore laid out in the order they are tried. The traversal helpers add to
 * caller-owned seen and visited sets and a queue, and return nothing. The JSON readers fall back
 * to 0 or to empty when a field is missing or has another shape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using CallSpec = Melronor.Ir.IrCallSpec;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{

  /// <summary>
  /// Depth-first walk over work ids that fills the caller's seen set. A work's successors are its
  /// forward edges followed by the labels of its resolved call specs, and both are pushed ahead of
  /// the rest of the frontier.
  /// </summary>
  internal static void CollectReachableWorks(Melronor.Ir.ControlProjectIr ir, Melronor.Ir.IrApiRound r, FSharpMap<string, Melronor.Ir.IrWork> byId, FSharpMap<string, FSharpList<string>> forward, HashSet<string> seen, FSharpList<string> frontier)
  {
    while (true)
    {
      // TailOrNull is null only for the empty F# list, so the walk ends once the frontier is
      // exhausted.
      if (frontier.TailOrNull == null)
      {
        return;
      }
      string step = frontier.HeadOrDefault;
      FSharpList<string> rest = frontier.TailOrNull;
      // Ids already visited or absent from byId are dropped without expansion, which also keeps
      // cycles from looping forever.
      if (seen.Contains(step) || !byId.ContainsKey(step))
      {
        frontier = rest;
        continue;
      }
      seen.Add(step);
      FSharpList<string> fwd;
      // The round's observe work is a leaf unless it is also the command work, so the traversal
      // does not follow forward edges past it.
      if (string.Equals(step, r.ObserveWorkId) && !string.Equals(step, r.CommandWorkId))
      {
        fwd = FSharpList<string>.Empty;
      }
      else
      {
        var option = MapModule.TryFind(step, forward);
        fwd = option != null ? option.Value : FSharpList<string>.Empty;
      }
      FSharpList<string> cs;
      // If call specs cannot be resolved for this work, it contributes only its forward edges
      // instead of aborting the whole walk.
      try
      {
        cs = ListModule.Map<Tuple<CallSpec, string, FSharpList<int>>, string>(CallSpecLabelSelector2.Instance, Melronor.Codegen.CodegenEngine.resolveCallSpecs(ir, byId[step]));
      }
      catch (Exception)
      {
        cs = FSharpList<string>.Empty;
      }
      // Example: frontier [A; B], where A has fwd [C] and cs [D], becomes [C; D; B], so C is
      // expanded before B.
      frontier = ListModule.Append(fwd, ListModule.Append(cs, rest));
    }
  }

  internal static bool IsProductRound(FSharpList<Melronor.Ir.IrApiRound> planProductRounds, Melronor.Ir.IrApiRound r)
  {
    // True when any plan product round matches r under ProductRoundMatcher; false for an empty
    // list.
    return ListModule.Exists<Melronor.Ir.IrApiRound>(new ProductRoundMatcher(r), planProductRounds);
  }

  internal static int SumGroupScans(FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> grp)
  {
    // Folds the group with MaxRoundCountFold from a seed of 0. The result is the scan cost that
    // TryScheduleGroup charges, and an empty group costs 0.
    return ListModule.Fold<Tuple<Melronor.Ir.IrApiRound, int, bool>, int>(MaxRoundCountFold.Instance, 0, grp);
  }

  internal static bool HasFlaggedRound(FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> grp)
  {
    return ListModule.Exists<Tuple<Melronor.Ir.IrApiRound, int, bool>>(FlaggedGroupPredicate.Instance, grp);
  }

  internal static bool IsProductGroup(FSharpList<Melronor.Ir.IrApiRound> planProductRounds, FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> grp)
  {
    return ListModule.Exists<Tuple<Melronor.Ir.IrApiRound, int, bool>>(new PlanProductRoundFilter(planProductRounds), grp);
  }

  /// <summary>
  /// Places one group at the current scan cursor if it fits the budget, records it in schedule,
  /// planned and plannedGroups, and advances the cursor. Otherwise it records the group's API names
  /// as unscheduled and leaves the cursor alone, so a later, smaller group may still fit.
  /// </summary>
  internal static bool TryScheduleGroup(JsonObject schedule, List<Tuple<string, int>> planned, List<Tuple<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>, int>> plannedGroups, List<string> unscheduled, FSharpRef<int> scan, FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> grp, int scans)
  {
    string str = isj(grp);
    // Each placement keeps a 20-scan margin under the 100000 ceiling. With the cursor at 99970, a
    // 10-scan group fits (99970+10+20 = 100000), but an 11-scan group does not.
    if (scan.contents + scans + 20 <= 100000)
    {
      string item2 = scan.contents.ToString(CultureInfo.InvariantCulture);
      // The schedule is keyed by the start scan as an invariant-culture string. Its value is an
      // array because a zero-scan group leaves the cursor in place, so the next group shares the
      // key.
      var node = ((JsonNode)schedule)[item2];
      JsonArray target;
      if (node is JsonArray array)
      {
        target = array;
      }
      else
      {
        target = new JsonArray();
        ((JsonNode)schedule)[item2] = target;
      }
      JsonArray jsonArray2 = target;
      string str2 = str;
      JsonNode value = JsonValue.Create(str2);
      jsonArray2.Add(value);
      FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> list = grp;
      FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> list2 = list.TailOrNull;
      // Adds one planned entry per round of the group, all with the same start scan.
      while (list2 != null)
      {
        var tuple = list.HeadOrDefault;
        var apiName = tuple.Item1.ApiName;
        planned.Add(new Tuple<string, int>(apiName, scan.contents));
        list = list2;
        list2 = list.TailOrNull;
      }
      plannedGroups.Add(new Tuple<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>, int>(grp, scan.contents));
      scan.contents = scan.contents + scans;
      return true;
    }
    FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> list3 = grp;
    FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> list4 = list3.TailOrNull;
    while (list4 != null)
    {
      var t = list3.HeadOrDefault;
      var p0 = t.Item1.ApiName;
      unscheduled.Add(p0);
      list3 = list4;
      list4 = list3.TailOrNull;
    }
    return false;
  }

  /// <summary>
  /// Breadth-first expansion from the refs already in q: each dequeued ref pulls in the targets of
  /// every edge group that lists it as a source. planIr must be Some. A target is enqueued only
  /// when visited.Add succeeds, so seeds should already be in visited to avoid processing them
  /// twice.
  /// </summary>
  internal static void EnqueueDownstreamRefs(FSharpOption<Melronor.Ir.ControlProjectIr> planIr, HashSet<string> visited, Queue<string> q, Unit unitVar)
  {
    FSharpOption<Melronor.Ir.ControlProjectIr> opts = planIr;
    Melronor.Ir.ControlProjectIr value = opts.Value;
    while (q.Count > 0)
    {
      string x = q.Dequeue();
      FSharpList<Melronor.Ir.IrEdgeGroup> list = value.Edges;
      FSharpList<Melronor.Ir.IrEdgeGroup> list2 = list.TailOrNull;
      while (list2 != null)
      {
        Melronor.Ir.IrEdgeGroup edgeGroup = list.HeadOrDefault;
        // Explicit reset edges and self-cycles are not followed.
        if (!edgeGroup.IsExplicitReset && !edgeGroup.IsSelfCycle && ListModule.Exists<EndpointItem>(new EndpointRefMatcher2(x), edgeGroup.Sources))
        {
          FSharpList<EndpointItem> list3 = edgeGroup.Targets;
          FSharpList<EndpointItem> list4 = list3.TailOrNull;
          while (list4 != null)
          {
            EndpointItem endpointItem = list3.HeadOrDefault;
            EndpointRole endpointRole = endpointItem.Role;
            // Exit-role targets are neither marked visited nor enqueued, so the walk stops at
            // exits.
            if (!endpointRole.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer) && visited.Add(endpointItem.Ref))
            {
              q.Enqueue(endpointItem.Ref);
            }
            else
            {
            }
            list3 = list4;
            list4 = list3.TailOrNull;
          }
        }
        else
        {
        }
        list = list2;
        list2 = list.TailOrNull;
      }
    }
  }


  /// <summary>
  /// Lays out finite groups in list order through TryScheduleGroup. Flagged groups are placed
  /// targetRepeats+1 times (0 through targetRepeats, so none if it is negative); for example, 2
  /// gives three copies. Unflagged groups are placed once. Return values are ignored because
  /// TryScheduleGroup already records failures in unscheduled.
  /// </summary>
  internal static void ScheduleFiniteGroups(FSharpList<Melronor.Ir.IrApiRound> planProductRounds, JsonObject schedule, List<Tuple<string, int>> planned, List<Tuple<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>, int>> plannedGroups, List<string> unscheduled, FSharpList<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>> finiteGroups, FSharpList<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>> oneProdPass, FSharpSet<string> joinedTokenlessCmdIds, FSharpList<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>> joinedTokenlessRepeatGroups, int targetRepeats, FSharpRef<int> scan, Unit unitVar)
  {
    bool prodQueued = false;
    bool tokenlessJoinQueued = false;
    FSharpList<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>> list = finiteGroups;
    FSharpList<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>> list2 = list.TailOrNull;
    while (list2 != null)
    {
      FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> fSharpList = list.HeadOrDefault;
      int scans = SumGroupScans(fSharpList);
      // The product check comes first, so a flagged group that is also a joined tokenless command
      // takes this branch.
      if (HasFlaggedRound(fSharpList) && IsProductGroup(planProductRounds, fSharpList))
      {
        // The first flagged product group schedules the whole oneProdPass list, repeated, in its
        // place. Later flagged product groups add nothing.
        if (!prodQueued)
        {
          prodQueued = true;
          int num = 0;
          int num2 = targetRepeats;
          if (num2 >= num)
          {
            do
            {
              FSharpList<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>> list3 = oneProdPass;
              FSharpList<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>> list4 = list3.TailOrNull;
              while (list4 != null)
              {
                FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> fSharpList2 = list3.HeadOrDefault;
                bool flag = TryScheduleGroup(schedule, planned, plannedGroups, unscheduled, scan, fSharpList2, SumGroupScans(fSharpList2));
                list3 = list4;
                list4 = list3.TailOrNull;
              }
              num = num + 1;
            }
            while (num != num2 + 1);
          }
        }
      }
      else if (HasFlaggedRound(fSharpList) && joinedTokenlessCmdIds.Contains(isj(fSharpList)))
      {
        // Membership is tested on the group's isj key, the same key TryScheduleGroup writes. The
        // first such group schedules all of joinedTokenlessRepeatGroups, repeated, and later ones
        // add nothing.
        if (!tokenlessJoinQueued)
        {
          tokenlessJoinQueued = true;
          int num = 0;
          int num2 = targetRepeats;
          if (num2 >= num)
          {
            do
            {
              FSharpList<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>> list3 = joinedTokenlessRepeatGroups;
              FSharpList<FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>>> list4 = list3.TailOrNull;
              while (list4 != null)
              {
                FSharpList<Tuple<Melronor.Ir.IrApiRound, int, bool>> fSharpList2 = list3.HeadOrDefault;
                bool flag = TryScheduleGroup(schedule, planned, plannedGroups, unscheduled, scan, fSharpList2, SumGroupScans(fSharpList2));
                list3 = list4;
                list4 = list3.TailOrNull;
              }
              num = num + 1;
            }
            while (num != num2 + 1);
          }
        }
      }
      else if (HasFlaggedRound(fSharpList))
      {
        // Other flagged groups repeat back to back, each copy starting where the previous one
        // ended.
        int num = 0;
        int num2 = targetRepeats;
        if (num2 >= num)
        {
          do
          {
            bool flag = TryScheduleGroup(schedule, planned, plannedGroups, unscheduled, scan, fSharpList, scans);
            num = num + 1;
          }
          while (num != num2 + 1);
        }
      }
      else
      {
        // Unflagged groups are tried once.
        bool flag = TryScheduleGroup(schedule, planned, plannedGroups, unscheduled, scan, fSharpList, scans);
      }
      list = list2;
      list2 = list.TailOrNull;
    }
  }

  /// <summary>
  /// Appends at most three melronor.verify.run calls to pendingNextCalls, one per round whose API
  /// the probe plan lists under externallyCommandedApis. planIr must be Some.
  /// </summary>
  internal static void QueuePendingVerifyRuns(List<Tuple<string, FSharpList<Tuple<string, JsonNode>>>> pendingNextCalls, FSharpOption<Melronor.Ir.ControlProjectIr> planIr, FSharpList<Melronor.Ir.IrApiRound> planProductRounds, JsonObject probePlan, int budgetScans, Unit unitVar)
  {
    FSharpOption<Melronor.Ir.ControlProjectIr> opts = planIr;
    Melronor.Ir.ControlProjectIr value = opts.Value;
    FSharpSet<string> set;
    // A missing or non-array field yields an empty set, so no run is queued.
    var node = ((JsonNode)probePlan)["externallyCommandedApis"];
    if (node is JsonArray jsonArray)
    {
      set = new FSharpSet<string>(SeqModule.Choose<JsonNode, string>(JsonStringTrimmer.Instance, (IEnumerable<JsonNode>)jsonArray));
    }
    else
    {
      set = SetModule.Empty<string>();
    }
    FSharpSet<string> fSharpSet = set;
    // The pipeline takes IR rounds and then plan product rounds, drops duplicates by
    // RoundKeyProjector keeping the first, keeps commanded APIs, pairs each round with
    // RoundWithScanCount, and keeps those passing RoundBudgetPredicate for budgetScans. It then
    // takes the first three, or fewer if fewer remain.
    FSharpList<Tuple<Melronor.Ir.IrApiRound, int>> list = ListModule.Truncate<Tuple<Melronor.Ir.IrApiRound, int>>(3, ListModule.Filter<Tuple<Melronor.Ir.IrApiRound, int>>(new RoundBudgetPredicate(budgetScans), ListModule.Map<Melronor.Ir.IrApiRound, Tuple<Melronor.Ir.IrApiRound, int>>(new RoundWithScanCount(value), ListModule.Filter<Melronor.Ir.IrApiRound>(new CommandedApiFilter(fSharpSet), ListModule.DistinctBy<Melronor.Ir.IrApiRound, Tuple<string, string>>(RoundKeyProjector.Instance, ListModule.Append<Melronor.Ir.IrApiRound>(value.ApiRounds, planProductRounds))))));
    FSharpList<Tuple<Melronor.Ir.IrApiRound, int>> list2 = list;
    FSharpList<Tuple<Melronor.Ir.IrApiRound, int>> list3 = list2.TailOrNull;
    while (list3 != null)
    {
      var tuple = list2.HeadOrDefault;
      int scans = tuple.Item2;
      Melronor.Ir.IrApiRound round = tuple.Item1;
      JsonObject jsonObj = new JsonObject();
      string item = "0";
      JsonArray v = new JsonArray(JsonValue.Create(round.CommandWorkId));
      ((JsonNode)jsonObj)[item] = (JsonNode)v;
      var dictionary = pendingNextCalls;
      string item2 = "melronor.verify.run";
      // The run gets the round's scan count plus the same 20-scan margin that TryScheduleGroup
      // reserves; for example, 12 scans become 32.
      FSharpList<Tuple<string, JsonNode>> ofSequence = ListModule.OfArray(new[]
      {
        new Tuple<string, JsonNode>("source", JsonValue.Create("<동일 원문 전체>")),
        new Tuple<string, JsonNode>("externalStimulus", (JsonNode)jsonObj),
        new Tuple<string, JsonNode>("scans", JsonValue.Create(scans + 20)),
        new Tuple<string, JsonNode>("verbosity", JsonValue.Create("summary"))
      });
      dictionary.Add(new Tuple<string, FSharpList<Tuple<string, JsonNode>>>(item2, ofSequence));
      list2 = list3;
      list3 = list2.TailOrNull;
    }
  }

  /// <summary>Keep a deterministic head/tail sample instead of embedding thousands of repeated receipts/rounds in a host response.</summary>
  internal static void TrimAdmissionArrays(JsonObject admission, Unit unitVar)
  {
    // Each pair holds an array key and the key that receives that array's original length.
    FSharpList<Tuple<string, string>> aitem = ListModule.OfArray(new[]
    {
      new Tuple<string, string>("rounds", "roundsTotal"),
      new Tuple<string, string>("receipts", "receiptsTotal")
    });
    FSharpList<Tuple<string, string>> list = aitem.TailOrNull;
    while (list != null)
    {
      Tuple<string, string> a = aitem.HeadOrDefault;
      string item = a.Item2;
      string key = a.Item1;
      var value = ((JsonNode)admission)[key];
      // Non-arrays and arrays of 40 or fewer items are left untouched and get no total or omitted
      // keys.
      if (value is JsonArray source && source.Count > 40)
      {
        JsonArray jsonArray = source;
        int totalItems = jsonArray.Count;
        JsonArray replacement = new JsonArray();
        int num = 0;
        while (num < 20)
        {
          // Elements are deep-cloned because a JsonNode can have only one parent, and the
          // originals still belong to the array being replaced.
          replacement.Add(((JsonNode)jsonArray)[num].DeepClone());
          num++;
        }
        // The tail keeps the last 20 indices. With 100 items, indices 0–19 and 80–99 are kept,
        // roundsTotal becomes 100 and roundsOmitted 60. With 41 items, only index 20 is dropped.
        int num2 = totalItems - 20;
        int num3 = totalItems - 1;
        if (num3 >= num2)
        {
          do
          {
            replacement.Add(((JsonNode)jsonArray)[num2].DeepClone());
            num2 = num2 + 1;
          }
          while (num2 != num3 + 1);
        }
        ((JsonNode)admission)[key] = (JsonNode)replacement;
        JsonObject jsonObj = admission;
        string item3 = item;
        int v = totalItems;
        JsonNode value2 = JsonValue.Create(v);
        ((JsonNode)jsonObj)[item3] = (JsonNode)value2;
        JsonObject jsonObj2 = admission;
        string item4 = string.Concat(key, "Omitted");
        int v2 = totalItems - 40;
        JsonNode value3 = JsonValue.Create(v2);
        ((JsonNode)jsonObj2)[item4] = (JsonNode)value3;
      }
      else
      {
      }
      aitem = list;
      list = aitem.TailOrNull;
    }
  }

  /// <summary>
  /// Counts the plannedCommands elements that ApiCommandMatcher accepts for api; returns 0 when the
  /// field is missing or not an array.
  /// </summary>
  internal static int CountPlannedCommands(JsonObject probePlan, string api)
  {
    var node = ((JsonNode)probePlan)["plannedCommands"];
    if (node is JsonArray jsonArray)
    {
      return SeqModule.Length<JsonNode>(SeqModule.Filter<JsonNode>(new ApiCommandMatcher(api), (IEnumerable<JsonNode>)jsonArray));
    }
    return 0;
  }

  /// <summary>
  /// Reads traceSummary[key][workId] as an int; a missing level or a node of the wrong kind yields
  /// 0.
  /// </summary>
  internal static int ReadTraceCount(JsonObject vr, string key, string workId)
  {
    var node = ((JsonNode)vr)["traceSummary"];
    if (node is JsonObject source)
    {
      JsonObject jsonObj = source;
      var value = ((JsonNode)jsonObj)[key];
      if (value is JsonObject source2)
      {
        var node2 = ((JsonNode)source2)[workId];
        if (node2 is JsonValue source3)
        {
          JsonValue jsonValue = source3;
          int result;
          // GetValue<int> throws for a value that is not an int, such as a string, and that case
          // is also reported as 0.
          try
          {
            result = ((JsonNode)jsonValue).GetValue<int>();
          }
          catch (Exception)
          {
            result = 0;
          }
          return result;
        }
        return 0;
      }
    }
    return 0;
  }
}
