/*
 * Holds the function objects that CoreEngine applies to endpoint items, causal links and
 * declarations through F# list and set functions. The main ones are two breadth-first walks over a
 * transfer map keyed by name. Each edge in that map holds an index into a shared CausalLink array,
 * a target name and a stop flag. One walk collects every name a branch head reaches, and the other
 * asks whether a head reaches a sink. JoinForFork uses per-branch reach sets to decide whether a
 * join closes a fork, first by position and then by a bipartite matching through tryAugment and
 * AugmentFromRight. The remaining types are small predicates, key selectors and wrappers around
 * curried format functions.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Microsoft.FSharp.Core;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Melronor.Core;


namespace Melronor.Core
  {
  public static partial class CoreEngine
    {

      internal sealed partial class NotDroppedItem : FSharpFunc<EndpointItem, bool>
        {
          /// <summary>
          /// Keeps an item only when its role's IsDropRole flag is false.
          /// </summary>
          public override bool Invoke(EndpointItem it)
            {
              return !it.Role.IsDropRole;
            }

          /// <summary>
          /// Shared instance, since the predicate holds no state.
          /// </summary>
          internal static readonly NotDroppedItem Instance = new NotDroppedItem();
        }


      /// <summary>
      /// Predicate that keeps an item only when its role is not DropRole and its Ref is in the
      /// captured set. Drop-role items are rejected before the set is consulted, so a dropped name
      /// in the set still yields false.
      /// </summary>
      [Serializable]
      internal sealed class ReachableKeptItem : FSharpFunc<EndpointItem, bool>
        {
          /// <summary>
          /// Membership uses whatever comparer this set was built with, so case handling depends on
          /// the caller.
          /// </summary>
          public HashSet<string> prodReachable;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal ReachableKeptItem(HashSet<string> prodReachable) { this.prodReachable = prodReachable; }
          public override bool Invoke(EndpointItem it)
            {
              EndpointRole role = it.Role;
              EndpointRole dropRole = global::Melronor.Core.EndpointRole.DropRole;
              // Role equality uses F# generic equality, which compares EndpointRole values
              // structurally rather than by reference.
              if (!role.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer))
                return prodReachable.Contains(it.Ref);
              else
                return false;
            }

        }


      /// <summary>
      /// Projects an item to its Ref name. ItemNameB, ItemNameC and ItemNameD do exactly the same.
      /// </summary>
      [Serializable]
      internal sealed class ItemNameA : FSharpFunc<EndpointItem, string>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal ItemNameA() { }
          public override string Invoke(EndpointItem it)
            {
              return it.Ref;
            }

          internal static readonly ItemNameA Instance = new ItemNameA();
        }


      [Serializable]
      internal sealed class ItemNameB : FSharpFunc<EndpointItem, string>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal ItemNameB() { }
          public override string Invoke(EndpointItem it)
            {
              return it.Ref;
            }

          internal static readonly ItemNameB Instance = new ItemNameB();
        }


      /// <summary>
      /// Breadth-first walk from a branch head over xferOut that returns the set of names reached.
      /// The head itself is always in the result, so the set is never empty.
      /// </summary>
      [Serializable]
      internal sealed class BranchReach : FSharpFunc<string, FSharpSet<string>>
        {
          /// <summary>
          /// Names used with forkBlocked to stop token-reset edges.
          /// </summary>
          public FSharpSet<string> prodCmdSeeds;
          /// <summary>
          /// Outgoing edges per name: Item1 indexes linkArr, Item2 is the target name, Item3 is a
          /// stop flag. A name with no entry is a dead end.
          /// </summary>
          public Dictionary<string, List<Tuple<int, string, bool>>> xferOut;
          public CausalLink[] linkArr;
          /// <summary>
          /// Targets the walk must not enter along any edge.
          /// </summary>
          public FSharpSet<string> forkBlocked;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal BranchReach(FSharpSet<string> prodCmdSeeds, Dictionary<string, List<Tuple<int, string, bool>>> xferOut, CausalLink[] linkArr, FSharpSet<string> forkBlocked) { this.prodCmdSeeds = prodCmdSeeds; this.xferOut = xferOut; this.linkArr = linkArr; this.forkBlocked = forkBlocked; }
          public override FSharpSet<string> Invoke(string headRef)
            {
              // Ordinal comparison, so names differing only in case count as distinct nodes.
              HashSet<string> visited = new HashSet<string>(StringComparer.Ordinal);
              Queue<string> queue = new Queue<string>();
              // The head is seeded without a forkBlocked check, so a blocked head still appears in
              // its own reach set.
              visited.Add(headRef);
              queue.Enqueue(headRef);
              while (queue.Count > 0)
                {
                  string current = queue.Dequeue();
                  List<Tuple<int, string, bool>> edges = null;
                  if (xferOut.TryGetValue(current, out edges))
                    {
                      List<Tuple<int, string, bool>>.Enumerator edgeEnum = edges.GetEnumerator();
                      try
                        {
                          while (edgeEnum.MoveNext())
                            {
                              Tuple<int, string, bool> edge = edgeEnum.Current;
                              string target = edge.Item2;
                              int linkIdx = edge.Item1;
                              bool stop = edge.Item3;
                              bool blocked;
                              bool resetBlocked;
                              // Throws IndexOutOfRangeException if an edge index lies outside
                              // linkArr, so xferOut and linkArr must be built from the same link
                              // list.
                              CausalOp op = linkArr[linkIdx].Op;
                              CausalOp tokenReset = global::Melronor.Core.CausalOp.TokenReset;
                              // A TokenReset edge is additionally blocked when its target is a
                              // prodCmdSeeds name. Other ops are blocked only by forkBlocked. For
                              // example, a TokenReset edge to seed S is skipped, but a non-reset
                              // edge to S is followed.
                              if (op.Equals(tokenReset, LanguagePrimitives.GenericEqualityComparer))
                                {
                                  if (forkBlocked.Contains(target))
                                    resetBlocked = true;
                                  else
                                    resetBlocked = prodCmdSeeds.Contains(target);
                                }
                              else
                                resetBlocked = false;
                              if (resetBlocked)
                                blocked = true;
                              else
                                blocked = forkBlocked.Contains(target);
                              // A stop edge is never followed, and neither is a blocked one. Its
                              // target only joins the result if some other path reaches it.
                              if (!stop && !blocked)
                                {
                                  // HashSet.Add returns false for names already seen, which keeps
                                  // each name to one enqueue and ends the walk on cycles.
                                  if (visited.Add(target))
                                    queue.Enqueue(target);
                                }
                            }
                        }
                      finally
                        {
                          edgeEnum.Dispose();
                        }
                    }

                }
              // Copies the visited names into an immutable F# set for the callers' set functions.
              return new FSharpSet<string>(visited);
            }

        }


      /// <summary>
      /// Reports whether a branch's reach set is non-empty. The head argument exists only so the
      /// predicate fits ListModule.ForAll2 over heads and sets.
      /// </summary>
      [Serializable]
      internal sealed class ReachSetNotEmpty : OptimizedClosures.FSharpFunc<string, FSharpSet<string>, bool>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal ReachSetNotEmpty() { }
          public override bool Invoke(string head, FSharpSet<string> rSet)
            {
              return !rSet.IsEmpty;
            }

          internal static readonly ReachSetNotEmpty Instance = new ReachSetNotEmpty();
        }


      /// <summary>
      /// Checks that a reach set contains its paired join source. It is used on zipped lists, so
      /// position i pairs reach set i with source i.
      /// </summary>
      [Serializable]
      internal sealed class ReachSetHasSource : FSharpFunc<Tuple<FSharpSet<string>, string>, bool>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal ReachSetHasSource() { }
          public override bool Invoke(Tuple<FSharpSet<string>, string> tupledArg)
            {
              FSharpSet<string> reachSet = tupledArg.Item1;
              string source = tupledArg.Item2;
              return SetModule.Contains<string>(source, reachSet);
            }

          internal static readonly ReachSetHasSource Instance = new ReachSetHasSource();
        }


      [Serializable]
      internal sealed partial class BranchCandidates : FSharpFunc<FSharpSet<string>, FSharpList<int>>
        {
          /// <summary>
          /// Join sources in order. A source's list position is the right-hand index used by the
          /// matching.
          /// </summary>
          public FSharpList<string> jSrcs;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal BranchCandidates(FSharpList<string> jSrcs) { this.jSrcs = jSrcs; }
          /// <summary>The indices of the join sources that the branch's reach set holds.</summary>
          public override FSharpList<int> Invoke(FSharpSet<string> reachSet)
            {
              // Pairs each source with its index, then keeps the indices whose name is in
              // reachSet. For example, sources [a; b; c] with reachSet {c; a} give [0; 2].
              return ListModule.Choose(FuncConvert.FromFunc<Tuple<int, string>, FSharpOption<int>>(s => SetModule.Contains(s.Item2, reachSet) ? FSharpOption<int>.Some(s.Item1) : null), ListModule.Indexed(jSrcs));
            }
        }


      /// <summary>
      /// One augmenting step of a bipartite matching between branches on the left and join sources
      /// on the right. It tries to give right vertex rIdx to left vertex bIdx.
      /// </summary>
      [Serializable]
      internal sealed class AugmentFromRight : FSharpFunc<int, bool>
        {
          /// <summary>
          /// For each branch, the join-source indices it can be matched to.
          /// </summary>
          public FSharpList<int>[] adj;
          /// <summary>
          /// Current owner branch of each join source, or -1 when free. The array is updated in
          /// place and shared across every call in one matching.
          /// </summary>
          public int[] matchR;
          public int bIdx;
          /// <summary>
          /// Right vertices already tried during the current augmentation. Marking them keeps the
          /// recursive search from looping. The caller allocates a fresh array for each branch.
          /// </summary>
          public bool[] seenR;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal AugmentFromRight(FSharpList<int>[] adj, int[] matchR, int bIdx, bool[] seenR) { this.adj = adj; this.matchR = matchR; this.bIdx = bIdx; this.seenR = seenR; }
          public override bool Invoke(int rIdx)
            {
              if (seenR[rIdx])
                return false;
              else
                {
                  seenR[rIdx] = true;
                  // A free source is taken directly. An occupied one is taken only if tryAugment
                  // can reroute its current owner, matchR[rIdx], to another source that has not
                  // been tried yet.
                  if (matchR[rIdx] < 0 || CoreEngine.tryAugment(adj, matchR, matchR[rIdx], seenR))
                    {
                      // The assignment is written only after the recursive call succeeds, so a
                      // failed attempt leaves matchR unchanged for this vertex.
                      matchR[rIdx] = bIdx;
                      return true;
                    }
                  else
                    return false;
                }
            }

        }


      /// <summary>
      /// Given one candidate join (its index and source names), returns Some joinIdx when the join
      /// can close the fork whose branches are described by branchHeads and branchReachSets, and
      /// None otherwise.
      /// </summary>
      [Serializable]
      internal sealed class JoinForFork : FSharpFunc<Tuple<int, FSharpList<string>>, FSharpOption<int>>
        {
          public int forkIdx;
          public FSharpList<string> branchHeads;
          /// <summary>
          /// Reach set of each branch, in the same order as branchHeads. ForAll2 throws if the two
          /// lists differ in length.
          /// </summary>
          public FSharpList<FSharpSet<string>> branchReachSets;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal JoinForFork(int forkIdx, FSharpList<string> branchHeads, FSharpList<FSharpSet<string>> branchReachSets) { this.forkIdx = forkIdx; this.branchHeads = branchHeads; this.branchReachSets = branchReachSets; }
          public override FSharpOption<int> Invoke(Tuple<int, FSharpList<string>> tupledArg)
            {
              int joinIdx = tupledArg.Item1;
              FSharpList<string> joinSources = tupledArg.Item2;
              // A join cannot close itself. A join with fewer sources than branches cannot give
              // each branch its own source, so the matching below could never succeed.
              if (joinIdx == forkIdx || joinSources.Length < branchHeads.Length)
                return null;
              // Fast path for equal counts: every branch reaches something and branch i reaches
              // source i. For example, branches with sets {a}, {b} and sources [a; b] pass here,
              // while sources [b; a] fall through to the matching.
              if (joinSources.Length == branchHeads.Length
                  && ListModule.ForAll2<string, FSharpSet<string>>(ReachSetNotEmpty.Instance, branchHeads, branchReachSets)
                  && ListModule.ForAll<Tuple<FSharpSet<string>, string>>(ReachSetHasSource.Instance, ListModule.Zip<FSharpSet<string>, string>(branchReachSets, joinSources)))
                return FSharpOption<int>.Some(joinIdx);
              // Adjacency list of each branch: the indices of the join sources in its reach set.
              FSharpList<int>[] adjacency = ListModule.ToArray<FSharpList<int>>(ListModule.Map<FSharpSet<string>, FSharpList<int>>(new BranchCandidates(joinSources), branchReachSets));
              // Every source starts unmatched, marked -1.
              int[] matchR = ArrayModule.Create<int>(joinSources.Length, -1);
              int matched = 0;
              for (int branch = 0; branch < branchHeads.Length; branch++)
                {
                  // Fresh seen array per branch, so a source tried for an earlier branch can be
                  // tried again.
                  bool[] seenR = ArrayModule.Create<bool>(joinSources.Length, false);
                  // matched counts the branches that tryAugment succeeds in placing. Each success
                  // adds one assignment to matchR.
                  if (CoreEngine.tryAugment(adjacency, matchR, branch, seenR))
                    matched = matched + 1;
                }
              // The join qualifies only if every branch got its own distinct source. Extra sources
              // may stay unmatched.
              if (matched == branchHeads.Length)
                return FSharpOption<int>.Some(joinIdx);
              else
                return null;
            }

        }


      /// <summary>
      /// Breadth-first walk that reports whether a branch head reaches a production sink. It uses
      /// the same edge and blocking rules as BranchReach, but it skips closing-join links and
      /// treats a stop edge as success.
      /// </summary>
      [Serializable]
      internal sealed class BranchReachesSink : FSharpFunc<string, bool>
        {
          public FSharpSet<string> prodCmdSeeds;
          public Dictionary<string, List<Tuple<int, string, bool>>> xferOut;
          public CausalLink[] linkArr;
          /// <summary>
          /// Names that count as reached sinks as soon as they are dequeued. The head is checked
          /// first, so a head that is itself a sink yields true.
          /// </summary>
          public FSharpSet<string> prodSinkNames;
          public FSharpSet<string> forkBlocked;
          /// <summary>
          /// Link indices ignored during this walk. Edges over them are skipped before any other
          /// test.
          /// </summary>
          public FSharpSet<int> closingJoinIndices;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal BranchReachesSink(FSharpSet<string> prodCmdSeeds, Dictionary<string, List<Tuple<int, string, bool>>> xferOut, CausalLink[] linkArr, FSharpSet<string> prodSinkNames, FSharpSet<string> forkBlocked, FSharpSet<int> closingJoinIndices) { this.prodCmdSeeds = prodCmdSeeds; this.xferOut = xferOut; this.linkArr = linkArr; this.prodSinkNames = prodSinkNames; this.forkBlocked = forkBlocked; this.closingJoinIndices = closingJoinIndices; }
          public override bool Invoke(string headRef)
            {
              HashSet<string> visited = new HashSet<string>(StringComparer.Ordinal);
              Queue<string> queue = new Queue<string>();
              bool found = false;
              visited.Add(headRef);
              queue.Enqueue(headRef);
              // The found check ends the walk after the current node. The inner edge loop does not
              // break early, so the remaining edges of that node are still processed.
              while (queue.Count > 0 && !found)
                {
                  string current = queue.Dequeue();
                  if (prodSinkNames.Contains(current))
                    found = true;
                  else
                    {
                      List<Tuple<int, string, bool>> edges = null;
                      if (xferOut.TryGetValue(current, out edges))
                        {
                          List<Tuple<int, string, bool>>.Enumerator edgeEnum = edges.GetEnumerator();
                          try
                            {
                              while (edgeEnum.MoveNext())
                                {
                                  Tuple<int, string, bool> edge = edgeEnum.Current;
                                  string target = edge.Item2;
                                  int linkIdx = edge.Item1;
                                  bool stop = edge.Item3;
                                  // Skipped edges neither count as stop edges nor get followed.
                                  if (!SetModule.Contains<int>(linkIdx, closingJoinIndices))
                                    {
                                      bool blocked;
                                      bool resetBlocked;
                                      CausalOp op = linkArr[linkIdx].Op;
                                      CausalOp tokenReset = global::Melronor.Core.CausalOp.TokenReset;
                                      if (op.Equals(tokenReset, LanguagePrimitives.GenericEqualityComparer))
                                        {
                                          if (forkBlocked.Contains(target))
                                            resetBlocked = true;
                                          else
                                            resetBlocked = prodCmdSeeds.Contains(target);
                                        }
                                      else
                                        resetBlocked = false;
                                      if (resetBlocked)
                                        blocked = true;
                                      else
                                        blocked = forkBlocked.Contains(target);
                                      // Any stop edge that is not skipped reports success, even
                                      // when its target would be blocked. The stop test comes
                                      // before the blocked test.
                                      if (stop)
                                        found = true;
                                      else
                                        if (!blocked)
                                        {
                                          if (visited.Add(target))
                                            queue.Enqueue(target);
                                        }

                                    }
                                }
                            }
                          finally
                            {
                              edgeEnum.Dispose();
                            }
                        }

                    }
                }
              // False when the queue runs dry without meeting a sink or a stop edge.
              return found;
            }

        }


      [Serializable]
      internal sealed class FormatTailA : FSharpFunc<string, string>
        {
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public FSharpFunc<string, string> next;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal FormatTailA(FSharpFunc<string, string> next) { this.next = next; }
          /// <summary>
          /// Forwards to the partly applied format function without changing the value.
          /// </summary>
          public override string Invoke(string value)
            {
              return next.Invoke(value);
            }

        }


      /// <summary>
      /// Wraps a curried two-string format function. The first argument is applied now, and
      /// FormatTailA forwards the second, so the final result equals format(first)(second).
      /// FormatB, FormatC and FormatD work the same way with their own tail types.
      /// </summary>
      [Serializable]
      internal sealed class FormatA : FSharpFunc<string, FSharpFunc<string, string>>
        {
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public FSharpFunc<string, FSharpFunc<string, string>> format;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal FormatA(FSharpFunc<string, FSharpFunc<string, string>> format) { this.format = format; }
          public override FSharpFunc<string, string> Invoke(string value)
            {
              FSharpFunc<string, string> rest = format.Invoke(value);
              return new FormatTailA(rest);
            }

        }


      [Serializable]
      internal sealed class FormatTailB : FSharpFunc<string, string>
        {
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public FSharpFunc<string, string> next;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal FormatTailB(FSharpFunc<string, string> next) { this.next = next; }
          public override string Invoke(string value)
            {
              return next.Invoke(value);
            }

        }


      [Serializable]
      internal sealed class FormatB : FSharpFunc<string, FSharpFunc<string, string>>
        {
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public FSharpFunc<string, FSharpFunc<string, string>> format;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal FormatB(FSharpFunc<string, FSharpFunc<string, string>> format) { this.format = format; }
          public override FSharpFunc<string, string> Invoke(string value)
            {
              FSharpFunc<string, string> rest = format.Invoke(value);
              return new FormatTailB(rest);
            }

        }


      [Serializable]
      internal sealed class FormatTailC : FSharpFunc<string, string>
        {
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public FSharpFunc<string, string> next;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal FormatTailC(FSharpFunc<string, string> next) { this.next = next; }
          public override string Invoke(string value)
            {
              return next.Invoke(value);
            }

        }


      [Serializable]
      internal sealed class FormatC : FSharpFunc<string, FSharpFunc<string, string>>
        {
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public FSharpFunc<string, FSharpFunc<string, string>> format;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal FormatC(FSharpFunc<string, FSharpFunc<string, string>> format) { this.format = format; }
          public override FSharpFunc<string, string> Invoke(string value)
            {
              FSharpFunc<string, string> rest = format.Invoke(value);
              return new FormatTailC(rest);
            }

        }


      /// <summary>
      /// True when either side of the mutex pair has the same name as w, using ordinal string
      /// comparison.
      /// </summary>
      [Serializable]
      internal sealed class MutexInvolvesWork : FSharpFunc<MutexPair, bool>
        {
          public WorkDecl w;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal MutexInvolvesWork(WorkDecl w) { this.w = w; }
          public override bool Invoke(MutexPair m)
            {
              if (string.Equals(m.Left, w.Name))
                return true;
              else
                return string.Equals(m.Right, w.Name);
            }

        }


      /// <summary>
      /// Matches a source item whose Ref equals w.Name. TargetIsWork performs the same comparison
      /// on target items.
      /// </summary>
      [Serializable]
      internal sealed class SourceIsWork : FSharpFunc<EndpointItem, bool>
        {
          public WorkDecl w;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal SourceIsWork(WorkDecl w) { this.w = w; }
          public override bool Invoke(EndpointItem it)
            {
              return string.Equals(it.Ref, w.Name);
            }

        }


      [Serializable]
      internal sealed class TargetIsWork : FSharpFunc<EndpointItem, bool>
        {
          public WorkDecl w;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal TargetIsWork(WorkDecl w) { this.w = w; }
          public override bool Invoke(EndpointItem it)
            {
              return string.Equals(it.Ref, w.Name);
            }

        }


      /// <summary>
      /// Decides whether a link touches the work through its op. TokenStart and TokenReset look at
      /// source items, while ExplicitReset and TokenReset look at target items. TokenReset is
      /// therefore the one op checked on both sides.
      /// </summary>
      [Serializable]
      internal sealed class LinkInvolvesWork : FSharpFunc<CausalLink, bool>
        {
          public WorkDecl w;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal LinkInvolvesWork(WorkDecl w) { this.w = w; }
          public override bool Invoke(CausalLink l)
            {
              bool startsWork;
              CausalOp op = l.Op;
              // Any other op yields false regardless of its items.
              if (op.Equals(global::Melronor.Core.CausalOp.TokenStart, LanguagePrimitives.GenericEqualityComparer)
                  || op.Equals(global::Melronor.Core.CausalOp.TokenReset, LanguagePrimitives.GenericEqualityComparer))
                startsWork = ListModule.Exists<EndpointItem>(new SourceIsWork(w), l.Source.Items);
              else
                startsWork = false;
              if (startsWork)
                return true;
              if (op.Equals(global::Melronor.Core.CausalOp.ExplicitReset, LanguagePrimitives.GenericEqualityComparer)
                  || op.Equals(global::Melronor.Core.CausalOp.TokenReset, LanguagePrimitives.GenericEqualityComparer))
                return ListModule.Exists<EndpointItem>(new TargetIsWork(w), l.Target.Items);
              else
                return false;
            }

        }



      [Serializable]
      internal sealed class FormatTailD : FSharpFunc<string, string>
        {
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public FSharpFunc<string, string> next;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal FormatTailD(FSharpFunc<string, string> next) { this.next = next; }
          public override string Invoke(string value)
            {
              return next.Invoke(value);
            }

        }


      [Serializable]
      internal sealed class FormatD : FSharpFunc<string, FSharpFunc<string, string>>
        {
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          public FSharpFunc<string, FSharpFunc<string, string>> format;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal FormatD(FSharpFunc<string, FSharpFunc<string, string>> format) { this.format = format; }
          public override FSharpFunc<string, string> Invoke(string value)
            {
              FSharpFunc<string, string> rest = format.Invoke(value);
              return new FormatTailD(rest);
            }

        }


      /// <summary>
      /// Selects the key from an entry of a dictionary keyed by name and optional name, for example
      /// when collecting the keys of such a dictionary through F# functions.
      /// </summary>
      [Serializable]
      internal sealed class EntryKey : FSharpFunc<KeyValuePair<Tuple<string, FSharpOption<string>>, SortedDictionary<string, FSharpList<Tuple<string, bool>>>>, Tuple<string, FSharpOption<string>>>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal EntryKey() { }
          public override Tuple<string, FSharpOption<string>> Invoke(KeyValuePair<Tuple<string, FSharpOption<string>>, SortedDictionary<string, FSharpList<Tuple<string, bool>>>> kv)
            {
              return kv.Key;
            }

          internal static readonly EntryKey Instance = new EntryKey();
        }


      /// <summary>
      /// Matches the system declaration whose Name equals sysName, using ordinal, case-sensitive
      /// comparison.
      /// </summary>
      [Serializable]
      internal sealed class SystemNamed : FSharpFunc<SystemDecl, bool>
        {
          public string sysName;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal SystemNamed(string sysName) { this.sysName = sysName; }
          public override bool Invoke(SystemDecl x)
            {
              return string.Equals(x.Name, sysName);
            }

        }


      /// <summary>
      /// Matches the flow declaration whose Name equals n, using ordinal comparison.
      /// </summary>
      [Serializable]
      internal sealed class FlowNamed : FSharpFunc<FlowDecl, bool>
        {
          public string n;
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal FlowNamed(string n) { this.n = n; }
          public override bool Invoke(FlowDecl f)
            {
              return string.Equals(f.Name, n);
            }

        }


      /// <summary>
      /// Builds a (name, declaration) pair per work so that a list of works can be turned into a
      /// lookup by name.
      /// </summary>
      [Serializable]
      internal sealed class WorkByName : FSharpFunc<WorkDecl, Tuple<string, WorkDecl>>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal WorkByName() { }
          public override Tuple<string, WorkDecl> Invoke(WorkDecl w)
            {
              return new Tuple<string, WorkDecl>(w.Name, w);
            }

          internal static readonly WorkByName Instance = new WorkByName();
        }


      [Serializable]
      internal sealed class ItemNameC : FSharpFunc<EndpointItem, string>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal ItemNameC() { }
          public override string Invoke(EndpointItem it)
            {
              return it.Ref;
            }

          internal static readonly ItemNameC Instance = new ItemNameC();
        }


      /// <summary>
      /// Delegates to CoreEngine.mapEndpoints with the whole link.
      /// </summary>
      [Serializable]
      internal sealed class LinkSourceNames : FSharpFunc<CausalLink, FSharpList<string>>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal LinkSourceNames() { }
          public override FSharpList<string> Invoke(CausalLink l)
            {
              return CoreEngine.mapEndpoints(l);
            }

          internal static readonly LinkSourceNames Instance = new LinkSourceNames();
        }


      [Serializable]
      internal sealed class ItemNameD : FSharpFunc<EndpointItem, string>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal ItemNameD() { }
          public override string Invoke(EndpointItem it)
            {
              return it.Ref;
            }

          internal static readonly ItemNameD Instance = new ItemNameD();
        }


      /// <summary>
      /// Keeps items whose role is not ExitRole, compared with F# structural equality.
      /// </summary>
      [Serializable]
      internal sealed class NotExitItem : FSharpFunc<EndpointItem, bool>
        {
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal NotExitItem() { }
          public override bool Invoke(EndpointItem it)
            {
              EndpointRole role = it.Role;
              EndpointRole exitRole = global::Melronor.Core.EndpointRole.ExitRole;
              return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
            }

          internal static readonly NotExitItem Instance = new NotExitItem();
        }


      [Serializable]
      internal sealed partial class LinkTargetNames : FSharpFunc<CausalLink, FSharpList<string>>
        {
          /// <summary>
          /// Returns the Ref of every target item in list order, keeping duplicates.
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCode()]
          internal LinkTargetNames() { }
          public override FSharpList<string> Invoke(CausalLink l)
            {
              return ListModule.Map(ItemNameD.Instance, l.Target.Items);
            }

        }

    }
  }
