using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

// Closures and helpers of the reference expansion (Melronor.Core.RefBindingExpansion.cs), the link/instance
// counting (CoreEngine.UnitListExpansion.cs) and the expanded-work budget (CoreEngine.ExpandedWorkBudget.cs) that the files call
// and no file held; written from their uses and comments there.
public static partial class CoreEngine
{
    /// <summary>
    /// Every combination of one index per position, first position outermost:
    /// [[1;2];[1;2;3]] gives [1;1], [1;2], [1;3], [2;1] ... No positions give one empty combination.
    /// </summary>
    internal static FSharpList<FSharpList<int>> expandCartesian(FSharpList<FSharpList<int>> positions)
    {
        if (positions.TailOrNull == null)
        {
            return FSharpList<FSharpList<int>>.Cons(FSharpList<int>.Empty, FSharpList<FSharpList<int>>.Empty);
        }
        FSharpList<FSharpList<int>> rest = expandCartesian(positions.TailOrNull);
        var result = new List<FSharpList<int>>();
        foreach (int head in positions.HeadOrDefault)
        {
            foreach (FSharpList<int> tail in rest)
            {
                result.Add(FSharpList<int>.Cons(head, tail));
            }
        }
        return SeqModule.ToList(result);
    }

    [Serializable]
    internal sealed class LegacyStarSelector : FSharpFunc<string, bool>
    {
        internal static readonly LegacyStarSelector Instance = new LegacyStarSelector();

        public override bool Invoke(string selector)
        {
            return string.Equals(selector, "*");
        }
    }

    /// <summary>A forAll selector is a bound name (an identifier), not an index or the legacy star.</summary>
    [Serializable]
    internal sealed class ForAllSelector : FSharpFunc<string, bool>
    {
        internal static readonly ForAllSelector Instance = new ForAllSelector();

        public override bool Invoke(string selector)
        {
            return Regex.IsMatch(selector, "^[A-Za-z_][A-Za-z0-9_]*$");
        }
    }

    /// <summary>The bindings of every expanded instance of one group item; a forAll item sets the shared marker.</summary>
    [Serializable]
    internal sealed class ExpandGroupItem : FSharpFunc<EndpointItem, FSharpList<FSharpMap<string, int>>>
    {
        public FSharpList<WorkDecl> works;
        public FSharpRef<bool> dropped;

        [DebuggerNonUserCode]
        internal ExpandGroupItem(FSharpList<WorkDecl> works, FSharpRef<bool> dropped)
        {
            this.works = works;
            this.dropped = dropped;
        }

        public override FSharpList<FSharpMap<string, int>> Invoke(EndpointItem item)
        {
            Tuple<FSharpList<Tuple<string, FSharpMap<string, int>>>, bool, bool> expanded = expandRefWithBindings(works, item.Ref);
            if (expanded.Item3)
            {
                dropped.contents = true;
            }
            return ListModule.Map(RightBindings.Instance, expanded.Item1);
        }
    }

    /// <summary>Extends every line so far with every compatible binding of the next unit, merging the two.</summary>
    [Serializable]
    internal sealed class ExtendLines : OptimizedClosures.FSharpFunc<FSharpList<FSharpMap<string, int>>, FSharpList<FSharpMap<string, int>>, FSharpList<FSharpMap<string, int>>>
    {
        internal static readonly ExtendLines Instance = new ExtendLines();

        public override FSharpList<FSharpMap<string, int>> Invoke(FSharpList<FSharpMap<string, int>> lines, FSharpList<FSharpMap<string, int>> unit)
        {
            var result = new List<FSharpMap<string, int>>();
            foreach (FSharpMap<string, int> line in lines)
            {
                foreach (FSharpMap<string, int> bindings in unit)
                {
                    if (compatibleBindings(line, bindings))
                    {
                        result.Add(MapModule.Fold(FSharpFunc<FSharpMap<string, int>, FSharpFunc<string, FSharpFunc<int, FSharpMap<string, int>>>>.FromConverter(acc => FSharpFunc<string, FSharpFunc<int, FSharpMap<string, int>>>.FromConverter(k => FSharpFunc<int, FSharpMap<string, int>>.FromConverter(v => acc.Add(k, v)))), line, bindings));
                    }
                }
            }
            return SeqModule.ToList(result);
        }
    }

    /// <summary>The bindings half of an expanded (instance, bindings) row.</summary>
    [Serializable]
    internal sealed class RightBindings : FSharpFunc<Tuple<string, FSharpMap<string, int>>, FSharpMap<string, int>>
    {
        internal static readonly RightBindings Instance = new RightBindings();

        public override FSharpMap<string, int> Invoke(Tuple<string, FSharpMap<string, int>> row)
        {
            return row.Item2;
        }
    }

    /// <summary>Adds two counts, pinned at 10001 so a pathological product stays one past the limit.</summary>
    internal static int addCapped(int total, int n)
    {
        return (int)Math.Min(10001L, (long)total + n);
    }

    /// <summary>Adds two non-negative counts without wrapping (pinned at Int32.MaxValue).</summary>
    internal static int addTotal(int total, int n)
    {
        return (int)Math.Min(int.MaxValue, (long)total + n);
    }

    /// <summary>The instance count of a Work times the number of System instances, without wrapping.</summary>
    internal static int scaleBySystemCount(int systemCount, int instances)
    {
        return (int)Math.Min(int.MaxValue, (long)systemCount * instances);
    }

    /// <summary>Plain product of two side counts, pinned at 10001.</summary>
    internal static int pairCount(int left, int right)
    {
        return (int)Math.Min(10001L, (long)left * right);
    }

    /// <summary>Number of (left, right) binding pairs that agree on every shared name, pinned at 10001.</summary>
    internal static int boundPairCount(FSharpList<FSharpMap<string, int>> left, FSharpList<FSharpMap<string, int>> right)
    {
        int total = 0;
        foreach (FSharpMap<string, int> l in left)
        {
            foreach (FSharpMap<string, int> r in right)
            {
                if (total <= 10000 && compatibleBindings(l, r))
                {
                    total = addCapped(total, 1);
                }
            }
        }
        return total;
    }

    /// <summary>Records the first budget breach (DS2-E013); a failure already recorded is kept.</summary>
    internal static void recordExpandedWorkBudgetFailure(FSharpRef<FSharpOption<WorkBudgetFailure>> failure, int systemIndex, FSharpOption<int> flowIndex, FSharpOption<int> workIndex, FSharpOption<int> apiIndex, string path, string message)
    {
        if (failure.contents == null)
        {
            Diagnostic diagnostic = new Diagnostic("DS2-E013", "DS2-E013", "error", path, 1, 1, 1, 1, message, defaultFixHintFor("DS2-E013"));
            failure.contents = FSharpOption<WorkBudgetFailure>.Some(new WorkBudgetFailure(systemIndex, flowIndex, workIndex, apiIndex, diagnostic));
        }
    }

    /// <summary>
    /// Product of the dimension sizes, pinned at 1001 once it passes the 1000-instance limit; a
    /// size below 1 records a failure and counts as 0.
    /// </summary>
    internal static int expandedInstanceCount(FSharpRef<FSharpOption<WorkBudgetFailure>> failure, int systemIndex, FSharpOption<int> flowIndex, FSharpOption<int> workIndex, string path, IEnumerable<int> sizes)
    {
        long count = 1;
        foreach (int size in sizes)
        {
            if (size < 1)
            {
                recordExpandedWorkBudgetFailure(failure, systemIndex, flowIndex, workIndex, null, path, "Array dimensions must be positive before expansion.");
                return 0;
            }
            count = Math.Min(1001L, count * size);
        }
        return (int)count;
    }

    /// <summary>Whether a Flow declares any Work.</summary>
    internal static readonly FSharpFunc<FlowDecl, bool> flowHasWorks = FSharpFunc<FlowDecl, bool>.FromConverter(f => f.Works.TailOrNull != null || f.UnrolledWorks.TailOrNull != null);

    /// <summary>No pending unary scopes unless the parser hands its own counter in.</summary>
    internal static readonly FSharpFunc<Tuple<int, FSharpOption<int>>, FSharpFunc<FSharpList<WorkDecl>, int>> defaultPendingUnaryCount =
        FSharpFunc<Tuple<int, FSharpOption<int>>, FSharpFunc<FSharpList<WorkDecl>, int>>.FromConverter(scope => FSharpFunc<FSharpList<WorkDecl>, int>.FromConverter(works => 0));

    /// <summary>
    /// Adds the Works a pending unary scope will still generate (once per System instance for a
    /// System with no Works) to the running total, recording a failure past 1000.
    /// </summary>
    internal static void sizeRootWorks(FSharpFunc<Tuple<int, FSharpOption<int>>, FSharpFunc<FSharpList<WorkDecl>, int>> pendingUnaryCount, int systemIndex, bool hasWorks, int unaryInstanceCount, FSharpRef<FSharpOption<WorkBudgetFailure>> failure, FSharpRef<int> depth, FSharpOption<int> flowIndex, string path, FSharpList<WorkDecl> works, FSharpList<CausalLink> links)
    {
        if (failure.contents != null)
        {
            return;
        }
        int pending = pendingUnaryCount.Invoke(new Tuple<int, FSharpOption<int>>(systemIndex, flowIndex)).Invoke(works);
        depth.contents = addTotal(depth.contents, scaleBySystemCount(unaryInstanceCount, pending));
        if (depth.contents > 1000)
        {
            recordExpandedWorkBudgetFailure(failure, systemIndex, flowIndex, null, null, path, "Project requires at least 1001 expanded Work instances; SPEC-00 section 8.1 permits at most 1000 across all Systems, root scopes and Flows. No partial model was generated.");
        }
    }
}
