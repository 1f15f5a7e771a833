/*
 * Finds the costliest chain of work steps in a graph and reports its score. ProjectWhenEval turns
 * a list of steps and causal links into a directed graph keyed by step name or uid. It orders the
 * graph topologically, puts steps on cycles at the end, and drops edges that point backward in
 * that order. It then walks the order once, extending each step's best predecessor chain with the
 * step's own costs from evalWork, choosing the predecessor by the score that duk computes. The
 * remaining classes are function objects: ceu forwards three arguments to
 * buildEnrichedSdfMetadata, and the rest wrap curried string functions one argument at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Core {
  public static partial class CoreEngine {
    /// <summary>
    /// Score of one chain as (total, first), reckoned as the final pick below reckons it: steps =
    /// depth + second + flagged, rest = steps * dt + third, total = first + rest; every sum
    /// saturates to 0..int.MaxValue.
    /// </summary>
    internal static Tuple<int, int> duk(int dt, int first, int depth, int second, int flagged, int third) {
      // Callers widen each operand to long before adding or multiplying, so a sum past
      // int.MaxValue is capped rather than wrapping around, and any negative result is raised to
      // 0.
      static int Saturate(long value) => (int)Math.Clamp(value, 0L, 2147483647L);
      // With dt=10, first=5, depth=3, second=2, flagged=1 and third=4, steps is 3+(2+1)=6, rest is
      // 6*10+4=64 and total is 5+64=69, so the result is (69, 5).
      int steps = Saturate((long)depth + Saturate((long)second + flagged));
      int rest = Saturate((long)Saturate((long)steps * dt) + third);
      // The caller compares these tuples item by item, so first only decides between chains whose
      // totals are equal.
      return new Tuple<int, int>(Saturate((long)first + rest), first);
    }

    internal sealed partial class ProjectWhenEval : FSharpFunc<Tuple<string, FSharpOption<string>, FSharpList<WorkDecl>, FSharpList<CausalLink>>, Tuple<int, int, int>> {
      /// <summary>
      /// Returns (total, first, rest) for the highest-scoring chain, or (0, 0, 0) when there are no
      /// steps; sdf, dt and workMemo are passed through unchanged to evalWork for each step's own
      /// costs.
      /// </summary>
      public override Tuple<int, int, int> Invoke(Tuple<string, FSharpOption<string>, FSharpList<WorkDecl>, FSharpList<CausalLink>> tupledArg) {
        static int Saturate(long value) => (int)Math.Clamp(value, 0L, 2147483647L);

        string name = tupledArg.Item1;
        FSharpOption<string> scope = tupledArg.Item2;
        FSharpList<WorkDecl> workList = tupledArg.Item3;
        FSharpList<CausalLink> links = tupledArg.Item4;
        WorkDecl[] works = ListModule.ToArray(workList);
        int count = works.Length;
        if (count == 0) {
          return new Tuple<int, int, int>(0, 0, 0);
        }
        // Each step can be reached by its Name and by its Uid under ordinal comparison; when two
        // steps share a key, the earlier step keeps it.
        Dictionary<string, int> indexByKey = new Dictionary<string, int>(StringComparer.Ordinal);
        for (int i = 0; i < count; i++) {
          if (!indexByKey.ContainsKey(works[i].Name)) {
            indexByKey[works[i].Name] = i;
          }
          if (!indexByKey.ContainsKey(works[i].Uid)) {
            indexByKey[works[i].Uid] = i;
          }
        }
        List<int>[] successors = new List<int>[count];
        for (int i = 0; i < successors.Length; i++) {
          successors[i] = new List<int>();
        }
        // The set keeps each (source, target) pair once, so a repeated link adds one successor
        // entry and one unit of in-degree, not several.
        HashSet<Tuple<int, int>> edges = new HashSet<Tuple<int, int>>();
        foreach (CausalLink link in links) {
          // ExplicitReset links add no edges, and exit-role endpoints on either side are skipped;
          // every other source item is paired with every target item.
          if (link.Op.Equals(CausalOp.ExplicitReset, LanguagePrimitives.GenericEqualityComparer)) {
            continue;
          }
          foreach (EndpointItem source in link.Source.Items) {
            if (source.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer)) {
              continue;
            }
            foreach (EndpointItem target in link.Target.Items) {
              if (target.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer)) {
                continue;
              }
              FSharpOption<int> sourceIndex = CoreEngine.resolveCallRef(name, indexByKey, source.Ref);
              FSharpOption<int> targetIndex = CoreEngine.resolveCallRef(name, indexByKey, target.Ref);
              // An edge is added only when both references resolve, and never from a step to
              // itself.
              if (sourceIndex != null && targetIndex != null && sourceIndex.Value != targetIndex.Value) {
                if (edges.Add(new Tuple<int, int>(sourceIndex.Value, targetIndex.Value))) {
                  successors[sourceIndex.Value].Add(targetIndex.Value);
                }
              }
            }
          }
        }
        // Kahn's algorithm: steps with no incoming edge are ready, and removing a placed step's
        // outgoing edges can make its successors ready.
        int[] inDegree = ArrayModule.ZeroCreate<int>(count);
        foreach (Tuple<int, int> edge in edges) {
          inDegree[edge.Item2]++;
        }
        Queue<int> ready = new Queue<int>();
        for (int i = 0; i < count; i++) {
          if (inDegree[i] == 0) {
            ready.Enqueue(i);
          }
        }
        List<int> order = new List<int>(count);
        bool[] placed = ArrayModule.ZeroCreate<bool>(count);
        // Each step is enqueued at most once, when its in-degree first reaches zero, so order
        // holds no duplicates.
        while (ready.Count > 0) {
          int current = ready.Dequeue();
          order.Add(current);
          placed[current] = true;
          foreach (int next in successors[current]) {
            inDegree[next]--;
            if (inDegree[next] == 0) {
              ready.Enqueue(next);
            }
          }
        }
        // Steps left unplaced lie on a cycle or downstream of one. They go at the end, sorted by
        // the key that NodeOrderKey builds from the steps, so the order covers every index exactly once.
        if (order.Count < count) {
          NodeOrderKey sortKey = new NodeOrderKey(works);
          NotInTopo isLeft = new NotInTopo(placed);
          ListCollector<int> allIndices = default(ListCollector<int>);
          for (int i = 0; i < count; i++) {
            allIndices.Add(i);
          }
          // Only unplaced indices are kept; List.sortBy is stable, so indices with equal keys stay
          // in ascending order.
          FSharpList<int> remaining = ListModule.SortBy<int, Tuple<int, int>>(sortKey, ListModule.Filter<int>(isLeft, allIndices.Close()));
          foreach (int index in remaining) {
            order.Add(index);
          }
        }
        // position gives each step's rank in order, which decides which edges survive below.
        int[] position = ArrayModule.ZeroCreate<int>(count);
        for (int i = 0; i < order.Count; i++) {
          position[order[i]] = i;
        }
        List<int>[] predecessors = new List<int>[count];
        for (int i = 0; i < predecessors.Length; i++) {
          predecessors[i] = new List<int>();
        }
        foreach (Tuple<int, int> edge in edges) {
          int target = edge.Item2;
          int source = edge.Item1;
          // Only forward edges become predecessor links. This drops back edges among cycle steps,
          // so each step's predecessors are finished before the scoring loop reaches it. For a
          // cycle A→B→A sorted as A then B, A→B is kept and B→A is dropped.
          if (position[source] < position[target]) {
            predecessors[target].Add(source);
          }
        }
        int[] firstTotals = ArrayModule.ZeroCreate<int>(count);
        int[] depths = ArrayModule.ZeroCreate<int>(count);
        int[] secondTotals = ArrayModule.ZeroCreate<int>(count);
        int[] flaggedCounts = ArrayModule.ZeroCreate<int>(count);
        int[] thirdTotals = ArrayModule.ZeroCreate<int>(count);
        // Because every kept predecessor ranks earlier in order, its five running totals are
        // already final when they are read here.
        foreach (int current in order) {
          // evalWork returns the step's own (first, second, third); an empty set is passed as its
          // fourth argument.
          Tuple<int, int, int> own = CoreEngine.evalWork(sdf, dt, workMemo, SetModule.Empty<string>(), name, scope, works[current]);
          int third = own.Item3;
          int first = own.Item1;
          int second = own.Item2;
          // flag adds one to the chain's count for each step that has a skip-when expression; duk
          // adds this count to the step count that is multiplied by dt.
          int flag = ((works[current].SkipWhenExpr != null) ? 1 : 0);
          List<int> preds = predecessors[current];
          // A step with no kept predecessor starts a chain of depth 1 with only its own values.
          if (preds.Count == 0) {
            firstTotals[current] = first;
            depths[current] = 1;
            secondTotals[current] = second;
            flaggedCounts[current] = flag;
            thirdTotals[current] = third;
            continue;
          }
          // Each predecessor is scored as if the current step were appended to its chain. Only a
          // strictly greater (total, first) pair replaces the current best, so ties keep the
          // earlier entry in preds.
          int best = preds[0];
          Tuple<int, int> bestScore = CoreEngine.duk(dt,
            Saturate((long)firstTotals[best] + first),
            Saturate((long)depths[best] + 1L),
            Saturate((long)secondTotals[best] + second),
            Saturate((long)flaggedCounts[best] + flag),
            Saturate((long)thirdTotals[best] + third));
          for (int p = 1; p < preds.Count; p++) {
            int candidate = preds[p];
            Tuple<int, int> score = CoreEngine.duk(dt,
              Saturate((long)firstTotals[candidate] + first),
              Saturate((long)depths[candidate] + 1L),
              Saturate((long)secondTotals[candidate] + second),
              Saturate((long)flaggedCounts[candidate] + flag),
              Saturate((long)thirdTotals[candidate] + third));
            if (LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic(score, bestScore)) {
              best = candidate;
              bestScore = score;
            }
          }
          // These are the same sums that were scored for the winner, so the stored totals match
          // bestScore.
          firstTotals[current] = Saturate((long)firstTotals[best] + first);
          depths[current] = Saturate((long)depths[best] + 1L);
          secondTotals[current] = Saturate((long)secondTotals[best] + second);
          flaggedCounts[current] = Saturate((long)flaggedCounts[best] + flag);
          thirdTotals[current] = Saturate((long)thirdTotals[best] + third);
        }
        int bestFirst = 0;
        int bestRest = 0;
        // -1 is below any saturated total, so step 0 always wins the first comparison and the
        // result always comes from a real step.
        int bestTotal = -1;
        for (int i = 0; i < count; i++) {
          int first = firstTotals[i];
          // This repeats duk's arithmetic here because rest is needed both for the tie-break and
          // for the result.
          int steps = Saturate((long)depths[i] + Saturate((long)secondTotals[i] + flaggedCounts[i]));
          int rest = Saturate((long)Saturate((long)steps * dt) + thirdTotals[i]);
          int total = Saturate((long)first + rest);
          // Ties on total fall to first and then to rest; fully equal triples keep the lowest
          // index.
          if (LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic(new Tuple<int, int, int>(total, first, rest), new Tuple<int, int, int>(bestTotal, bestFirst, bestRest))) {
            bestFirst = first;
            bestRest = rest;
            bestTotal = total;
          }
        }
        return new Tuple<int, int, int>(bestTotal, bestFirst, bestRest);
      }
    }

    /// <summary>
    /// ceu takes all three arguments in one call and holds no state of its own.
    /// </summary>
    [Serializable]
    internal sealed class ceu : OptimizedClosures.FSharpFunc<string, SdfDocument, int, EnrichedSdfMetadata> {
      [DebuggerNonUserCode]
      internal ceu() {
      }

      public override EnrichedSdfMetadata Invoke(string rawSource, SdfDocument sdf, int scanPeriodMs) {
        return CoreEngine.buildEnrichedSdfMetadata(rawSource, sdf, scanPeriodMs);
      }

      /// <summary>
      /// emm is the single shared instance, usable wherever this three-argument function is passed
      /// as a value.
      /// </summary>
      internal static readonly ceu emm = new ceu();
    }

    /// <summary>
    /// cev is the last link of cew: it sends its one argument to the partially applied function it
    /// holds.
    /// </summary>
    [Serializable]
    internal sealed class cev : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal cev(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20) {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applying cew to a first string gives clo1's partial result wrapped in cev, so
    /// f.Invoke(a).Invoke(b) returns the same string as clo1.Invoke(a).Invoke(b).
    /// </summary>
    [Serializable]
    internal sealed class cew : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal cew(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo = clo1.Invoke(arg10);
        return new cev(clo);
      }
    }

    /// <summary>
    /// cex is the last link of cey: it passes its argument to the held partial function and returns
    /// that function's string.
    /// </summary>
    [Serializable]
    internal sealed class cex : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal cex(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20) {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// cey applies clo1 to the first argument and wraps the resulting function in cex for the
    /// second argument.
    /// </summary>
    [Serializable]
    internal sealed class cey : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal cey(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo = clo1.Invoke(arg10);
        return new cex(clo);
      }
    }

    /// <summary>
    /// cez is the last link of cfa: it forwards its argument to clo2.
    /// </summary>
    [Serializable]
    internal sealed class cez : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal cez(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20) {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// cfa follows the same two-step pattern, handing clo1's partial result to cez.
    /// </summary>
    [Serializable]
    internal sealed class cfa : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal cfa(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo = clo1.Invoke(arg10);
        return new cez(clo);
      }
    }

    /// <summary>
    /// cfb is the last link of the three-argument chain cfd → cfc → cfb, and applies the third
    /// argument.
    /// </summary>
    [Serializable]
    internal sealed class cfb : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo3;

      [DebuggerNonUserCode]
      internal cfb(FSharpFunc<string, string> clo3) {
        this.clo3 = clo3;
      }

      public override string Invoke(string arg30) {
        return clo3.Invoke(arg30);
      }
    }

    /// <summary>
    /// cfc takes the second argument, applies it to the function left after the first, and wraps
    /// the result in cfb.
    /// </summary>
    [Serializable]
    internal sealed class cfc : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo2;

      [DebuggerNonUserCode]
      internal cfc(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.clo2 = clo2;
      }

      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> clo = clo2.Invoke(arg20);
        return new cfb(clo);
      }
    }

    /// <summary>
    /// cfd takes the first of three curried arguments; calling the chain with a, b, c gives the
    /// same string as clo1 applied to a, then b, then c.
    /// </summary>
    [Serializable]
    internal sealed class cfd : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

      [DebuggerNonUserCode]
      internal cfd(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> clo = clo1.Invoke(arg10);
        return new cfc(clo);
      }
    }

    /// <summary>
    /// cfe is the last link of cff: it forwards its argument to clo2.
    /// </summary>
    [Serializable]
    internal sealed class cfe : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal cfe(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20) {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// cff applies clo1 to the first argument and wraps the resulting function in cfe.
    /// </summary>
    [Serializable]
    internal sealed class cff : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal cff(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo = clo1.Invoke(arg10);
        return new cfe(clo);
      }
    }

    /// <summary>
    /// cfg is the last link of cfh: it forwards its argument to clo2.
    /// </summary>
    [Serializable]
    internal sealed class cfg : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal cfg(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20) {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// cfh applies clo1 to the first argument and wraps the resulting function in cfg.
    /// </summary>
    [Serializable]
    internal sealed class cfh : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal cfh(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo = clo1.Invoke(arg10);
        return new cfg(clo);
      }
    }

    /// <summary>
    /// cfi is the last link of the chain cfk → cfj → cfi and applies the final argument.
    /// </summary>
    [Serializable]
    internal sealed class cfi : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo6;

      [DebuggerNonUserCode]
      internal cfi(FSharpFunc<string, string> clo6) {
        this.clo6 = clo6;
      }

      public override string Invoke(string arg60) {
        return clo6.Invoke(arg60);
      }
    }

    /// <summary>
    /// cfj applies clo5 to its argument and wraps the resulting function in cfi.
    /// </summary>
    [Serializable]
    internal sealed class cfj : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo5;

      [DebuggerNonUserCode]
      internal cfj(FSharpFunc<string, FSharpFunc<string, string>> clo5) {
        this.clo5 = clo5;
      }

      public override FSharpFunc<string, string> Invoke(string arg50) {
        FSharpFunc<string, string> clo = clo5.Invoke(arg50);
        return new cfi(clo);
      }
    }

    /// <summary>
    /// cfk takes the first of three curried arguments and passes clo4's partial result on to cfj,
    /// so each link consumes exactly one argument.
    /// </summary>
    [Serializable]
    internal sealed class cfk : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4;

      [DebuggerNonUserCode]
      internal cfk(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4) {
        this.clo4 = clo4;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg40) {
        FSharpFunc<string, FSharpFunc<string, string>> clo = clo4.Invoke(arg40);
        return new cfj(clo);
      }
    }
  }
}
