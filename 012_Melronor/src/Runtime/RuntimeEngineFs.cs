/*
 * Compiles a small line-based program text into composed closures that read and write a shared
 * register array, and maps state codes 0, 1 and 2 to display names. It also holds graph walks over
 * the project IR: a watchdog budget summed across the systems reachable from a round, endpoints
 * reachable from a start id, work ids watched from origin works, and a causal scope between a
 * command work and an observe work. Most walks are breadth-first and share one pattern: an ordinal
 * HashSet is both the visited set and the result, and an id is enqueued only when Add succeeds, so
 * cycles end. Remaining helpers resolve and memoize default command groups, pick a repeat round,
 * and check whether the origin flow has completed within a scan state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    /// <summary>
    /// Walks the lines once, in order, and turns each recognised statement into one root action, so
    /// runtime order follows source order. Branch bodies are compiled by recursive calls that share
    /// slotByName and regs, so a name used in any branch resolves to the same register slot. Lines
    /// matching no form are skipped.
    /// </summary>
    internal static FSharpFunc<Unit, Unit> BuildProgram(Dictionary<string, int> slotByName, Regex singleIfRe, FSharpRef<int[]> regs, string[] lines)
    {
      List<FSharpFunc<Unit, Unit>> roots = new List<FSharpFunc<Unit, Unit>>();
      int index1 = 0;
      while (index1 < lines.Length)
      {
        string trimmed = lines[index1];
        // The single-line form is tried first: group 1 is the condition and group 2 holds
        // ';'-separated assignments. Choose keeps only the pieces ParseAssignment accepts, and
        // empty pieces are removed by the split.
        Match match1 = singleIfRe.Match(trimmed);
        if (match1.Success)
        {
          FSharpFunc<Unit, int> condFn = RuntimeEngine.CompileExpression(slotByName, regs, match1.Groups[1].Value);
          Tuple<int, FSharpFunc<Unit, int>>[] setters = ArrayModule.Choose<string, Tuple<int, FSharpFunc<Unit, int>>>(new RuntimeEngine.ParseAssignment(slotByName, regs), match1.Groups[2].Value.Split(new char[1]{ ';' }, StringSplitOptions.RemoveEmptyEntries));
          roots.Add(new RuntimeEngine.ConditionalBlock(regs, condFn, setters));
          ++index1;
        }
        else if (trimmed.StartsWith("IF ") && trimmed.EndsWith(" THEN"))
        {
          List<Tuple<FSharpOption<string>, List<string>>> branchParts = new List<Tuple<FSharpOption<string>, List<string>>>();
          // Cuts off "IF " (3 chars) and " THEN" (5 chars), hence Length - 8; "IF x > 1 THEN" (13
          // chars) gives Substring(3, 5) = "x > 1".
          FSharpOption<string> ifCond = new FSharpOption<string>(trimmed.Substring(3, trimmed.Length - 8).Trim());
          List<string> curLines = new List<string>();
          // depth counts open IF blocks; nested IF, ELSIF, ELSE and END_IF lines stay in the
          // current branch's lines so the recursive build parses them, and only depth-1 markers
          // split branches.
          int depth = 1;
          ++index1;
          while (index1 < lines.Length && depth > 0)
          {
            string l = lines[index1];
            if (l.StartsWith("IF ") && l.EndsWith(" THEN"))
            {
              ++depth;
              curLines.Add(l);
            }
            else if (string.Equals(l, "END_IF;"))
            {
              // The END_IF that brings depth to 0 closes this block and stores its last branch;
              // the outer loop then continues after it because index1 is advanced below.
              --depth;
              if (depth == 0)
                branchParts.Add(new Tuple<FSharpOption<string>, List<string>>(ifCond, curLines));
              else
                curLines.Add(l);
            }
            else if (depth == 1 && l.StartsWith("ELSIF ") && l.EndsWith(" THEN"))
            {
              branchParts.Add(new Tuple<FSharpOption<string>, List<string>>(ifCond, curLines));
              // Same cut for "ELSIF " (6) and " THEN" (5), hence Length - 11.
              ifCond = new FSharpOption<string>(l.Substring(6, l.Length - 11).Trim());
              curLines = new List<string>();
            }
            else if (depth == 1 && string.Equals(l, "ELSE"))
            {
              branchParts.Add(new Tuple<FSharpOption<string>, List<string>>(ifCond, curLines));
              // A null option marks the ELSE branch: it gets no condition function and is stored
              // last.
              ifCond = (FSharpOption<string>) null;
              curLines = new List<string>();
            }
            else
              curLines.Add(l);
            ++index1;
          }
          Tuple<FSharpOption<FSharpFunc<Unit, int>>, FSharpFunc<Unit, Unit>>[] branches = branchParts.Select(x =>
          {
            Tuple<FSharpOption<string>, List<string>> tuple = x;
            // Each branch pairs an optional compiled condition with its recursively built body;
            // BranchChain receives them in source order: IF, then each ELSIF, then ELSE.
            return new Tuple<FSharpOption<FSharpFunc<Unit, int>>, FSharpFunc<Unit, Unit>>(tuple.Item1 == null ? (FSharpOption<FSharpFunc<Unit, int>>) null : new FSharpOption<FSharpFunc<Unit, int>>(RuntimeEngine.CompileExpression(slotByName, regs, tuple.Item1.Value)), RuntimeEngine.BuildProgram(slotByName, singleIfRe, regs, tuple.Item2.ToArray()));
          }).ToArray();
          roots.Add(new RuntimeEngine.BranchChain(branches));
        }
        else if (trimmed.Contains(":=") && trimmed.EndsWith(";"))
        {
          // Drops the trailing ';', then the left side of ":=" names the target slot (allocated on
          // first use) and the right side is compiled as the value expression.
          string raw = trimmed.Substring(0, trimmed.Length - 1);
          string[] parts = raw.Split(new string[1]{ ":=" }, StringSplitOptions.None);
          int slot = RuntimeEngine.GetOrAddSlot(slotByName, regs, parts[0].Trim());
          FSharpFunc<Unit, int> valFn = RuntimeEngine.CompileExpression(slotByName, regs, parts[1]);
          roots.Add(new RuntimeEngine.AssignmentAction(regs, slot, valFn));
          ++index1;
        }
        else
          ++index1;
      }
      // The sequence wraps every root, so an empty or unrecognised input yields a sequence with no
      // actions.
      FSharpFunc<Unit, Unit>[] array = roots.ToArray();
      return new RuntimeEngine.ActionSequence(array);
    }

    /// <summary>
    /// Values outside 0 to 2 fall through to "Invalid" rather than throwing.
    /// </summary>
    internal static string StateName(int v)
    {
      switch (v)
      {
        case 0:
          return "Ready";
        case 1:
          return "Going";
        case 2:
          return "Finish";
        default:
          return "Invalid";
      }
    }

    public static FSharpList<ScanSnapshot> runZeroAstStVerifierWithCancellation(string stCode, ControlProjectIr ir, int numScans, FSharpMap<int, FSharpSet<string>> stimulus, FSharpMap<string, int> initialTokens, CancellationToken ct)
    {
      // Runs the same scan loop as runZeroAstStUntil, passing AlwaysFalse.Instance as its last
      // argument.
      return RuntimeEngine.runZeroAstStUntil(stCode, ir, numScans, stimulus, initialTokens, ct, RuntimeEngine.AlwaysFalse.Instance);
    }

    public static FSharpOption<IrApiRound> defaultRepeatRound(ControlProjectIr ir)
    {
      // API rounds come before product rounds in the appended list, so when both contain a round
      // the filter picks, the API one wins; the result is None if no round is picked.
      return ListModule.TryPick<Tuple<IrApiRound, bool>, IrApiRound>(RuntimeEngine.RepeatDeclaredFilter.Instance, ListModule.Append<Tuple<IrApiRound, bool>>(RuntimeEngine.defaultCommandedApiRounds(ir), RuntimeEngine.defaultCommandedProductRounds(ir)));
    }

    /// <summary>
    /// Finds every system reachable from the round's system through call bindings, then sums the
    /// watchdog milliseconds of all works that the filter selects against that set.
    /// </summary>
    internal static int ComputeWatchdogBudgetMs(ControlProjectIr ir, FSharpMap<string, IrWork> worksByIdForWatch, IrApiRound r)
    {
      // Checked arithmetic makes an overflowing total throw OverflowException instead of wrapping.
      checked
      {
        HashSet<string> seen = new HashSet<string>((IEqualityComparer<string>) StringComparer.Ordinal);
        Queue<string> queue = new Queue<string>();
        if (seen.Add(r.SystemName))
          queue.Enqueue(r.SystemName);
        while (queue.Count > 0)
        {
          string sys = queue.Dequeue();
          // Every dequeued system rescans the full work list, so the cost grows with systems times
          // works.
          for (FSharpList<IrWork> source1 = ir.Works; !source1.IsEmpty; source1 = source1.TailOrNull)
          {
            IrWork w = source1.HeadOrDefault;
            if (string.Equals(w.SystemName, sys))
            {
              for (FSharpList<IrCallSpec> source2 = w.CallBindings; !source2.IsEmpty; source2 = source2.TailOrNull)
              {
                IrCallSpec cs = source2.HeadOrDefault;
                // A call can reach a system two ways: by its named target system, and by the
                // system of the target work looked up by id; a target work id missing from the map
                // adds nothing.
                if (!string.IsNullOrWhiteSpace(cs.TargetSystemName) && seen.Add(cs.TargetSystemName))
                  queue.Enqueue(cs.TargetSystemName);
                FSharpOption<IrWork> tw = MapModule.TryFind<string, IrWork>(cs.TargetWorkId, worksByIdForWatch);
                if (tw != null && seen.Add(tw.Value.SystemName))
                  queue.Enqueue(tw.Value.SystemName);
              }
            }
          }
        }
        FSharpList<IrWork> list1 = ListModule.Filter<IrWork>(new RuntimeEngine.ReachableWorkFilter(seen), ir.Works);
        // No selected works means a budget of 0.
        if (list1.IsEmpty)
          return 0;
        int total = 0;
        for (FSharpList<IrWork> source = list1; !source.IsEmpty; source = source.TailOrNull)
        {
          IrWork w = source.HeadOrDefault;
          total += CodegenEngine.getWorkWatchdogMs(w);
        }
        return total;
      }
    }

    internal static FSharpOption<RuntimeEngine.DefaultCmdGroup> ResolveCmdGroup(FSharpMap<Tuple<string, string>, bool> selfLooping, FSharpList<IrApiRound> rounds, FSharpMap<Tuple<string, string>, bool> prodSelfLooping, FSharpList<IrApiRound> prodRounds, FSharpMap<string, RuntimeEngine.DefaultCmdGroup> cmdGroupById, string cmdId)
    {
      // A group already in cmdGroupById is returned as is; a newly built group is not added to
      // that map here.
      FSharpOption<RuntimeEngine.DefaultCmdGroup> memo = MapModule.TryFind<string, RuntimeEngine.DefaultCmdGroup>(cmdId, cmdGroupById);
      if (memo != null)
        return new FSharpOption<RuntimeEngine.DefaultCmdGroup>(memo.Value);
      FSharpList<Tuple<IrApiRound, bool, bool>> mineApi = ListModule.Choose<IrApiRound, Tuple<IrApiRound, bool, bool>>(new RuntimeEngine.SelfLoopLookup(selfLooping, cmdId), rounds);
      FSharpList<Tuple<IrApiRound, bool, bool>> mineProductRounds = ListModule.Choose<IrApiRound, Tuple<IrApiRound, bool, bool>>(new RuntimeEngine.ProductSelfLoopRoundChooser(prodSelfLooping, cmdId), prodRounds);
      // API-round matches precede product-round matches in the list handed to
      // buildDefaultCmdGroup; no match on either gives None.
      FSharpList<Tuple<IrApiRound, bool, bool>> mine = ListModule.Append<Tuple<IrApiRound, bool, bool>>(mineApi, mineProductRounds);
      return mine.IsEmpty ? (FSharpOption<RuntimeEngine.DefaultCmdGroup>) null : new FSharpOption<RuntimeEngine.DefaultCmdGroup>(RuntimeEngine.buildDefaultCmdGroup(cmdId, mine));
    }

    /// <summary>
    /// Forward reachability over edge groups from startId; the start id itself is part of the
    /// result.
    /// </summary>
    internal static FSharpSet<string> ReachableEndpointRefs(ControlProjectIr ir, string startId)
    {
      HashSet<string> seen = new HashSet<string>((IEqualityComparer<string>) StringComparer.Ordinal);
      Queue<string> queue = new Queue<string>();
      if (seen.Add(startId))
        queue.Enqueue(startId);
      while (queue.Count > 0)
      {
        string id = queue.Dequeue();
        for (FSharpList<IrEdgeGroup> source1 = ir.Edges; !source1.IsEmpty; source1 = source1.TailOrNull)
        {
          IrEdgeGroup eg = source1.HeadOrDefault;
          // Reset edges and self-cycle edges are not followed, and only groups whose sources match
          // the current id through ForwardEndpointMatcher are expanded.
          if (!eg.IsExplicitReset && !eg.IsSelfCycle && ListModule.Exists<EndpointItem>(new RuntimeEngine.ForwardEndpointMatcher(id), eg.Sources))
          {
            for (FSharpList<EndpointItem> source2 = eg.Targets; !source2.IsEmpty; source2 = source2.TailOrNull)
            {
              EndpointItem tgt = source2.HeadOrDefault;
              EndpointRole role = tgt.Role;
              EndpointRole exitRole = EndpointRole.ExitRole;
              // Targets with the exit role are not added and so stop the walk at that point.
              if (!role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer) && seen.Add(tgt.Ref))
                queue.Enqueue(tgt.Ref);
            }
          }
        }
      }
      return new FSharpSet<string>(seen);
    }

    /// <summary>
    /// Seeds with every origin work, then expands through call targets, observed works and
    /// non-reset edges; the result mixes work ids and endpoint refs.
    /// </summary>
    internal static FSharpSet<string> CollectWatchedWorkIds(ControlProjectIr ir, FSharpMap<string, IrWork> worksByIdForWatch, Unit _unitVar)
    {
      HashSet<string> seen = new HashSet<string>((IEqualityComparer<string>) StringComparer.Ordinal);
      Queue<string> queue = new Queue<string>();
      for (FSharpList<IrWork> source1 = ir.Works; !source1.IsEmpty; source1 = source1.TailOrNull)
      {
        IrWork w = source1.HeadOrDefault;
        if (w.IsOriginWork && seen.Add(w.Id))
          queue.Enqueue(w.Id);
      }
      while (queue.Count > 0)
      {
        string id = queue.Dequeue();
        FSharpOption<IrWork> found = MapModule.TryFind<string, IrWork>(id, worksByIdForWatch);
        // Ids with no work in the map, such as endpoint refs reached by an edge, skip the call
        // expansion but still have their outgoing edges followed below.
        if (found != null)
        {
          IrWork w = found.Value;
          for (FSharpList<IrCallSpec> source3 = w.CallBindings; !source3.IsEmpty; source3 = source3.TailOrNull)
          {
            IrCallSpec cs = source3.HeadOrDefault;
            if (!string.IsNullOrEmpty(cs.TargetWorkId) && seen.Add(cs.TargetWorkId))
              queue.Enqueue(cs.TargetWorkId);
            FSharpOption<string> observeWorkIdOpt = cs.ObserveWorkIdOpt;
            if (observeWorkIdOpt != null)
            {
              string s = observeWorkIdOpt.Value;
              if (!string.IsNullOrEmpty(s) && seen.Add(s))
                queue.Enqueue(s);
            }
          }
        }
        // Unlike ReachableEndpointRefs, self-cycle edge groups are followed here; only explicit
        // resets are skipped.
        for (FSharpList<IrEdgeGroup> source5 = ir.Edges; !source5.IsEmpty; source5 = source5.TailOrNull)
        {
          IrEdgeGroup eg = source5.HeadOrDefault;
          if (!eg.IsExplicitReset && ListModule.Exists<EndpointItem>(new RuntimeEngine.SourceRefMatchFilter(id), eg.Sources))
          {
            for (FSharpList<EndpointItem> source6 = eg.Targets; !source6.IsEmpty; source6 = source6.TailOrNull)
            {
              EndpointItem tgt = source6.HeadOrDefault;
              EndpointRole role = tgt.Role;
              EndpointRole exitRole = EndpointRole.ExitRole;
              if (!role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer) && seen.Add(tgt.Ref))
                queue.Enqueue(tgt.Ref);
            }
          }
        }
      }
      return new FSharpSet<string>(seen);
    }

    internal static bool IsOriginFlowSatisfied(ControlProjectIr ir, bool hasOriginFlow, FSharpSet<string> originEntrySet, FSharpSet<string> originScopeSet, ScanState state)
    {
      if (!hasOriginFlow)
        return true;
      // With declared sink works, every sink must pass FinishPhaseProbe; with none, every entry in
      // originEntrySet must pass EntryStateCheck instead.
      bool flag1 = ir.OriginSinkWorkIds.IsEmpty ? SetModule.ForAll<string>(new RuntimeEngine.EntryStateCheck(state), originEntrySet) : ListModule.ForAll<string>(new RuntimeEngine.FinishPhaseProbe(state), ir.OriginSinkWorkIds);
      // Even when that check holds, any scope id that passes GoingPhaseTest makes the result
      // false.
      return !flag1 ? false : !SetModule.Exists<string>(new RuntimeEngine.GoingPhaseTest(state), originScopeSet);
    }

    /// <summary>
    /// Seeds are part of the result; a key absent from adj is treated as having no neighbours.
    /// </summary>
    internal static HashSet<string> ReachableFrom(FSharpMap<string, FSharpList<string>> adj, FSharpList<string> seeds)
    {
      HashSet<string> seen = new HashSet<string>((IEqualityComparer<string>) StringComparer.Ordinal);
      Queue<string> queue = new Queue<string>();
      for (FSharpList<string> source = seeds; !source.IsEmpty; source = source.TailOrNull)
      {
        string sk = source.HeadOrDefault;
        if (seen.Add(sk))
          queue.Enqueue(sk);
      }
      while (queue.Count > 0)
      {
        string k = queue.Dequeue();
        for (FSharpList<string> source = MapModule.TryFind<string, FSharpList<string>>(k, adj) == null ? FSharpList<string>.Empty : MapModule.TryFind<string, FSharpList<string>>(k, adj).Value; !source.IsEmpty; source = source.TailOrNull)
        {
          string nb = source.HeadOrDefault;
          if (seen.Add(nb))
            queue.Enqueue(nb);
        }
      }
      return seen;
    }

    internal static Tuple<Tuple<string, string>, FSharpSet<string>> BuildCausalScope(FSharpMap<string, FSharpList<string>> causalForwardAdj, FSharpMap<string, FSharpList<string>> causalBackwardAdj, IrApiRound r, Tuple<string, string> k, Unit _unitVar)
    {
      static FSharpList<string> NeighboursOf(FSharpMap<string, FSharpList<string>> adj, string id)
      {
        FSharpOption<FSharpList<string>> found = MapModule.TryFind<string, FSharpList<string>>(id, adj);
        return found == null ? FSharpList<string>.Empty : found.Value;
      }

      // Each walk starts from the neighbours of a work rather than the work itself, so the work is
      // included only if a path leads back to it.
      HashSet<string> forwardFromCmd = RuntimeEngine.ReachableFrom(causalForwardAdj, NeighboursOf(causalForwardAdj, r.CommandWorkId));
      HashSet<string> backwardFromObs = RuntimeEngine.ReachableFrom(causalBackwardAdj, NeighboursOf(causalBackwardAdj, r.ObserveWorkId));
      HashSet<string> forwardFromObs = RuntimeEngine.ReachableFrom(causalForwardAdj, NeighboursOf(causalForwardAdj, r.ObserveWorkId));
      HashSet<string> backwardFromCmd = RuntimeEngine.ReachableFrom(causalBackwardAdj, NeighboursOf(causalBackwardAdj, r.CommandWorkId));
      // Nodes both forward of the command and backward of the observe lie on a path between them;
      // with forward edges cmd→a→obs, forwardFromCmd is {a, obs} and backwardFromObs is {a, cmd},
      // so cmdToObs is {a}. obsToCmd covers the reverse direction.
      FSharpSet<string> cmdToObs = SetModule.Intersect<string>(new FSharpSet<string>(forwardFromCmd), new FSharpSet<string>(backwardFromObs));
      FSharpSet<string> obsToCmd = SetModule.Intersect<string>(new FSharpSet<string>(forwardFromObs), new FSharpSet<string>(backwardFromCmd));
      FSharpSet<string> core = (cmdToObs + obsToCmd).Add(r.CommandWorkId).Add(r.ObserveWorkId);
      // Adds everything upstream of the core through backward edges; because seeds are kept, the
      // core is already inside upstream, and the union keeps the set complete.
      HashSet<string> upstream = RuntimeEngine.ReachableFrom(causalBackwardAdj, SetModule.ToList<string>(core));
      return new Tuple<Tuple<string, string>, FSharpSet<string>>(k, core + new FSharpSet<string>(upstream));
    }

    internal static FSharpOption<RuntimeEngine.DefaultCmdGroup> FindRepeatDefaultGroup(bool repeatDefault, FSharpMap<int, FSharpSet<string>> externalStimulus, FSharpList<RuntimeEngine.DefaultCmdGroup> cmdGroups, HashSet<string> expandedDeadSelfLoopCmds, HashSet<Tuple<string, string>> seenSelfRestartKeys, FSharpRef<FSharpSet<string>> incompleteCmds, Unit _unitVar0)
    {
      // A repeat group is only looked for when repeat is enabled and no external stimulus is
      // given; the first group that passes DeadSelfLoopCmdPredicate is returned.
      return repeatDefault && externalStimulus.IsEmpty ? ListModule.TryFind<RuntimeEngine.DefaultCmdGroup>(new RuntimeEngine.DeadSelfLoopCmdPredicate(expandedDeadSelfLoopCmds, seenSelfRestartKeys, incompleteCmds), cmdGroups) : (FSharpOption<RuntimeEngine.DefaultCmdGroup>) null;
    }
  }
}
