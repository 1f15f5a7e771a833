/*
 * Builds pieces of Structured Text for the generated controller program, plus the grouping data
 * behind them. AppendLatchRules writes a fixed sequence of assignments for one work. That sequence
 * tracks a latch epoch, blocks the latch when its permit drops, and clears the block only on a
 * resume token that matches the current block generation. The two Compare methods return boolean
 * ST expressions that order two works or edge groups by a scan variable, breaking ties by a fixed
 * key. FindConflictGroups splits indices 0..n-1 into connected groups under a caller-given
 * conflict test, and IsMutexConflict is a pairwise test built from peer maps and zones.
 */
namespace Melronor.Codegen {

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;


public static partial class CodegenEngine {
  /// <summary>
  /// Each format string's placeholder count must match both its curried FSharpFunc type and the
  /// number of Invoke(sid) calls; the format with eight placeholders carries a nested
  /// Tuple&lt;string&gt; as its eighth tuple element. The emitted order matters: the epoch is
  /// evaluated before the reset, the reset runs before the block check so a new epoch starts at
  /// BLOCK_GEN 0, and LATCH_BASE_PERMIT is computed before both the block check and the resume
  /// check read it.
  /// </summary>
  internal static void AppendLatchRules(global::System.Text.StringBuilder sb, string sid) {
    // SAME_LATCH_EPOCH is TRUE only when a snapshot execution id exists (above 0) and still equals
    // the current one, the latch was snapped, and no unlatch is authorised.
    _ = sb.AppendLine(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string, string, string, string>>("W_%s_SAME_LATCH_EPOCH := (W_%s_EXEC_SNAP > 0) AND (W_%s_EXEC_ID = W_%s_EXEC_SNAP) AND W_%s_LATCH_SNAP AND NOT W_%s_UNLATCH_AUTH;")).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid));
    // Leaving the epoch or losing LATCH_MEM wipes all latch history, so a stale block or
    // generation count never carries into a new run.
    _ = sb.AppendLine(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string, string, string, string>>("IF NOT W_%s_SAME_LATCH_EPOCH OR NOT W_%s_LATCH_MEM THEN W_%s_EVER_DRIVEN := FALSE; W_%s_PREV_LATCH_PERMIT := FALSE; W_%s_LATCH_BLOCKED := FALSE; W_%s_BLOCK_GEN := 0; END_IF;")).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid));
    _ = sb.AppendLine(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string, string, string, string, string, global::System.Tuple<string>>>("W_%s_LATCH_BASE_PERMIT := W_%s_LATCH_MEM AND W_%s_WHILE_OK AND GLOBAL_GATE_SNAP AND NOT (W_%s_FAULT_HS01 OR W_%s_FAULT_HS02 OR W_%s_FAULT_HS03 OR W_%s_FAULT_HS04 OR W_%s_REJECT_GATE);")).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid));
    // A block is raised only for a latch that has already been driven in this epoch and has lost
    // its base permit.
    _ = sb.AppendLine(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string, string>>("IF W_%s_LATCH_MEM AND W_%s_SAME_LATCH_EPOCH AND W_%s_EVER_DRIVEN AND NOT W_%s_LATCH_BASE_PERMIT THEN")).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid));
    // BLOCK_GEN counts permit losses: it rises only when PREV_LATCH_PERMIT is TRUE in this scan,
    // so scans with PREV_LATCH_PERMIT FALSE keep the same generation.
    _ = sb.AppendLine(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string>>("    IF W_%s_PREV_LATCH_PERMIT THEN W_%s_BLOCK_GEN := W_%s_BLOCK_GEN + 1; END_IF;")).Invoke(sid).Invoke(sid).Invoke(sid));
    _ = sb.AppendLine(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("    W_%s_LATCH_BLOCKED := TRUE;")).Invoke(sid));
    _ = sb.AppendLine("END_IF;");
    // The request is copied into RESUME_TOK, and only this copy is compared with BLOCK_GEN below.
    _ = sb.AppendLine(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string>>("W_%s_LATCH_RESUME_TOK := W_%s_LATCH_RESUME_REQ;")).Invoke(sid).Invoke(sid));
    // A resume counts only if it names the current generation. Example: after two counted losses
    // BLOCK_GEN is 2; a token of 1, issued for the earlier block, leaves the latch blocked, while
    // 2 clears it, provided the base permit is back. A token of 0 never resumes.
    _ = sb.AppendLine(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string, string, string, string>>("W_%s_VALID_LATCH_RESUME := W_%s_LATCH_BLOCKED AND W_%s_LATCH_BASE_PERMIT AND (W_%s_LATCH_RESUME_TOK > 0) AND (W_%s_LATCH_RESUME_TOK = W_%s_BLOCK_GEN);")).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid));
    // Clearing LATCH_BLOCKED leaves BLOCK_GEN as it is, so a later loss counts up from the current
    // generation.
    _ = sb.AppendLine(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string>>("IF W_%s_VALID_LATCH_RESUME THEN W_%s_LATCH_BLOCKED := FALSE; END_IF;")).Invoke(sid).Invoke(sid));
  }

  /// <summary>
  /// Returns an ST condition that a's eligibility scan comes no later than b's. The (Uid, Id) pair,
  /// under F# structural ordering, picks &lt;= for the smaller pair and &lt; for the larger. On
  /// equal scans, exactly one of the calls (a,b) and (b,a) therefore yields TRUE; works with equal
  /// pairs get strict &lt; both ways.
  /// </summary>
  internal static string CompareWorkEligibility(global::Melronor.Ir.IrWork a, global::Melronor.Ir.IrWork b) {
    // The results of safeStId, not the raw ids, are spliced into the variable names; the raw Uid
    // and Id only decide the tie-break.
    var sa = safeStId(a.Id);
    var sb = safeStId(b.Id);
    return LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(new global::System.Tuple<string, string>(a.Uid, a.Id), new global::System.Tuple<string, string>(b.Uid, b.Id)) ? (string)PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string>>("(W_%s_ELIG_SCAN <= W_%s_ELIG_SCAN)")).Invoke(sa).Invoke(sb) : (string)PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string>>("(W_%s_ELIG_SCAN < W_%s_ELIG_SCAN)")).Invoke(sa).Invoke(sb);
  }

  /// <summary>
  /// Self-cycle groups take their works from Sources, others from Targets; endpoints for which the
  /// lookup returns None are dropped, and the rest keep list order.
  /// </summary>
  internal static FSharpList<global::Melronor.Ir.IrWork> GetEdgeGroupWorks(FSharpMap<string, global::Melronor.Ir.IrWork> worksById, global::Melronor.Ir.IrEdgeGroup ed) =>
    ed.IsSelfCycle ? ListModule.Choose<global::Melronor.Core.EndpointItem, global::Melronor.Ir.IrWork>(new WorkEndpointLookup(worksById), ed.Sources) : ListModule.Choose<global::Melronor.Core.EndpointItem, global::Melronor.Ir.IrWork>(new WorkEndpointLookup(worksById), ed.Targets);
  /// <summary>
  /// Uses the same tie-break as CompareWorkEligibility, keyed by EdgeIndex. Example: indices 3 and
  /// 5 give (E_3_ELIG_KEY &lt;= E_5_ELIG_KEY) for (3,5) and (E_5_ELIG_KEY &lt; E_3_ELIG_KEY) for
  /// (5,3), so equal keys favour edge 3.
  /// </summary>
  internal static string CompareEdgeGroupKeys(global::Melronor.Ir.IrEdgeGroup a, global::Melronor.Ir.IrEdgeGroup b) =>
    a.EdgeIndex < b.EdgeIndex ? (string)PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<int, int>>("(E_%d_ELIG_KEY <= E_%d_ELIG_KEY)")).Invoke(a.EdgeIndex).Invoke(b.EdgeIndex) : (string)PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<int, int>>("(E_%d_ELIG_KEY < E_%d_ELIG_KEY)")).Invoke(a.EdgeIndex).Invoke(b.EdgeIndex);
  /// <summary>
  /// Iterative depth-first search over indices 0..n-1 that calls hasConflict(curr, j) for every
  /// unvisited j, so up to n*n calls. Groups follow edges from curr to j only, so an asymmetric
  /// test can split what a symmetric one would join. Example: n = 4 with conflicts 0-2 and 2-3
  /// gives [[0;2;3];[1]]; n = 0 gives an empty list.
  /// </summary>
  internal static FSharpList<FSharpList<int>> FindConflictGroups(int n, FSharpFunc<int, FSharpFunc<int, bool>> hasConflict) {
    var visited = ArrayModule.Create<bool>(n, false);
    var comps = new List<FSharpList<int>>();

    // Each start is the smallest index not yet grouped, so groups come out ordered by their
    // smallest member, and an index with no conflicts forms a group by itself.
    for (int start = 0; start <= n - 1; start++) {
      if (visited[start]) {
        continue;
      } else {
        var members = new List<int>();
        var stack = new Stack<int>();
        visited[start] = true;
        stack.Push(start);

        while (stack.Count > 0) {
          int curr = stack.Pop();
          members.Add(curr);

          for (int j = 0; j <= n - 1; j++) {
            if (!visited[j] && FSharpFunc<int, int>.InvokeFast(hasConflict, curr, j)) {
              // Marking on push rather than on pop keeps an index from being pushed twice when
              // several members conflict with it.
              visited[j] = true;
              stack.Push(j);
            } else {
              continue;
            }
          }
        }

        // Pop order is not index order, so members are sorted ascending before being stored.
        comps.Add(SeqModule.ToList(SeqModule.Sort(members)));
      }
    }

    return SeqModule.ToList(comps);
  }

  /// <summary>
  /// Linear scan of an F# list: the empty list's TailOrNull is null, which ends the loop; the
  /// static string.Equals is ordinal and treats two nulls as equal.
  /// </summary>
  internal static bool ContainsPeerId<T>(string value, T e, FSharpList<string> xs1) {
    while (xs1.TailOrNull is not null) {
      string x1a = xs1.HeadOrDefault;
      if (string.Equals(value, x1a)) {
        return true;
      }
      xs1 = xs1.TailOrNull;
    }
    return false;
  }

  /// <summary>
  /// Same ordinal membership scan as ContainsPeerId.
  /// </summary>
  internal static bool ContainsMutexPeer<T>(string value, T e, FSharpList<string> xs1) {
    while (xs1.TailOrNull is not null) {
      string x1a = xs1.HeadOrDefault;
      if (string.Equals(value, x1a)) {
        return true;
      }
      xs1 = xs1.TailOrNull;
    }
    return false;
  }

  /// <summary>
  /// Same ordinal membership scan as ContainsPeerId.
  /// </summary>
  internal static bool ContainsResourceId<T>(string value, T e, FSharpList<string> xs1) {
    while (xs1.TailOrNull is not null) {
      string x1a = xs1.HeadOrDefault;
      if (string.Equals(value, x1a)) {
        return true;
      }
      xs1 = xs1.TailOrNull;
    }
    return false;
  }

  /// <summary>
  /// TRUE when a and b differ by Id and any of these holds: b is a listed mutex peer of a, a
  /// passive peer of a matches b (only with includePassiveResources set), or some zone entry
  /// matches the pair. Only a's map entries are consulted, and the map indexers throw
  /// KeyNotFoundException if a.Id is missing. The passive map is read only when
  /// includePassiveResources is TRUE.
  /// </summary>
  internal static bool IsMutexConflict(bool includePassiveResources, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<global::Melronor.Ir.IrWork>> passivePeersById, FSharpList<global::System.Tuple<int, int, FSharpList<string>>> zonesIndexed, global::Melronor.Ir.IrWork a, global::Melronor.Ir.IrWork b) =>
    !string.Equals(a.Id, b.Id) && (CodegenEngine.ContainsPeerId<string>(b.Id, b.Id, mutexPeersById[a.Id]) || (includePassiveResources && ListModule.Exists<global::Melronor.Ir.IrWork>(new PassivePeerMatcher(b), passivePeersById[a.Id])) || ListModule.Exists<global::System.Tuple<int, int, FSharpList<string>>>(new WorkPairMatcher(a, b), zonesIndexed));
}
}
