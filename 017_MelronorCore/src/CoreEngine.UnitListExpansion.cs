/*
 * Expands declared units into per-instance binding rows, then counts Work instances and
 * causal-link instances against fixed limits. The ExpandGroupItem and expandRefWithBindings
 * results provide binding rows. expandLines and combineUnitLists fold those rows into lines, and
 * linkInstanceCount sums the line counts for each endpoint pairing. checkWorkBudget takes totals
 * and a failure cell as shared refs, so several calls accumulate into one budget. A failure
 * recorded by any call stops the counting that follows it.
 */
namespace Melronor.Core;

using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

public static partial class CoreEngine
{
    /// <summary>
    /// Returns one row per combined line, each pairing a flattened endpoint list with its bindings.
    /// </summary>
    internal static FSharpList<Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>>> combineUnitLists(FSharpMap<string, int> initialBindings, FSharpList<FSharpList<Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>>>> unitLists)
    {
        // The fold starts from a single seed row with no paths and initialBindings, and
        // CreateCombiner extends it with each unit list in turn. FlattenReversedPaths then turns
        // each row's list of lists into one endpoint list. With no unit lists the fold returns
        // just the seed, so the result has exactly one row.
        return ListModule.Map<Tuple<FSharpList<FSharpList<EndpointItem>>, FSharpMap<string, int>>, Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>>>
        (
            CoreEngine.FlattenReversedPaths.Instance,
            ListModule.Fold<FSharpList<Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>>>, FSharpList<Tuple<FSharpList<FSharpList<EndpointItem>>, FSharpMap<string, int>>>>
            (
                CoreEngine.CreateCombiner.Instance,
                FSharpList<Tuple<FSharpList<FSharpList<EndpointItem>>, FSharpMap<string, int>>>.Cons
                (
                    new Tuple<FSharpList<FSharpList<EndpointItem>>, FSharpMap<string, int>>(FSharpList<FSharpList<EndpointItem>>.Empty, initialBindings),
                    FSharpList<Tuple<FSharpList<FSharpList<EndpointItem>>, FSharpMap<string, int>>>.Empty
                ),
                unitLists
            )
        );
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
    internal static FSharpList<ZoneMutexDecl> expandZoneMutexes(FSharpList<WorkDecl> works, FSharpList<ZoneMutexDecl> zms)
    {
        // ListCollector keeps the input order of zms, and an empty zms gives an empty list.
        ListCollector<ZoneMutexDecl> result = default(ListCollector<ZoneMutexDecl>);
        foreach (ZoneMutexDecl zm in zms)
        {
            // Name and capacity are copied unchanged. Each member string is expanded through
            // ExpandRefString against works, and the results are concatenated in member order, so
            // one member can become several or none.
            result.Add(new ZoneMutexDecl(zm.Name, zm.Capacity, ListModule.Collect<string, string>(new CoreEngine.ExpandRefString(works), zm.Members)));
        }
        return result.Close();
    }

    /// <summary>
    /// Returns a curried function over flow index, work index, work path and dimension sizes,
    /// closed over the shared failure cell and systemIndex.
    /// </summary>
    internal static FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<int>, FSharpFunc<string, FSharpFunc<IEnumerable<int>, int>>>> workInstanceCounter(FSharpRef<FSharpOption<CoreEngine.WorkBudgetFailure>> failure, int systemIndex)
    {
        return new CoreEngine.hs(failure, systemIndex);
    }

    /// <summary>
    /// Makes two passes over the works. The first adds each work's projected instance count to
    /// projectedTotal. The second adds one per emitted work to emittedTotal. Both totals are refs
    /// that carry over between calls, so the 1000 limit applies to the sum over every call that
    /// shares them.
    /// </summary>
    internal static void checkWorkBudget(int systemIndex, int systemCount, FSharpRef<int> projectedTotal, FSharpRef<int> emittedTotal, FSharpRef<FSharpOption<CoreEngine.WorkBudgetFailure>> failure, FSharpOption<int> flowIndex, string scopePath, FSharpList<WorkDecl> works, FSharpList<WorkDecl> unrolledWorks)
    {
        FSharpFunc<string, FSharpFunc<string, string>> format;
        foreach (Tuple<int, WorkDecl> entry in ListModule.Indexed<WorkDecl>(works))
        {
            int ix = entry.Item1;
            WorkDecl wk = entry.Item2;
            // Once any call has set failure, the remaining works are skipped, so only the first
            // overflow is recorded.
            if (failure.contents == null)
            {
                format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
                // The path has the form scope.name, for example "Line1" and "Press" give
                // "Line1.Press". It is used for the count and for any failure report.
                string workPath = FSharpFunc<string, string>.InvokeFast<string>(format, scopePath, wk.Name);
                int instances = FSharpFunc<int, FSharpOption<int>>.InvokeFast<FSharpOption<int>, string, FSharpList<int>, int>(new CoreEngine.il(failure), systemIndex, flowIndex, FSharpOption<int>.Some(ix), workPath, ListModule.Map<DimensionDecl, int>(CoreEngine.im.dyx, wk.Dimensions));
                // The count above may itself set failure, and in that case no total is added.
                if (failure.contents == null)
                {
                    // The per-work count is scaled by systemCount before it is added, so the
                    // projection covers every System.
                    projectedTotal.contents = CoreEngine.addTotal(projectedTotal.contents, CoreEngine.scaleBySystemCount(systemCount, instances));
                    if (projectedTotal.contents > 1000)
                    {
                        CoreEngine.recordExpandedWorkBudgetFailure(failure, systemIndex, flowIndex, FSharpOption<int>.Some(ix), null, workPath, "Project requires at least 1001 expanded Work instances; SPEC-00 section 8.1 permits at most 1000 across all Systems, root scopes and Flows. No partial model was generated.");
                    }
                }
            }
        }
        // TailOrNull is null only for the empty list, so the original works are counted when
        // unrolledWorks is empty.
        FSharpList<WorkDecl> worksForEmit = unrolledWorks.TailOrNull == null ? works : unrolledWorks;
        foreach (Tuple<int, WorkDecl> entry in ListModule.Indexed<WorkDecl>(worksForEmit))
        {
            int ix = entry.Item1;
            WorkDecl wk = entry.Item2;
            if (failure.contents == null)
            {
                emittedTotal.contents = CoreEngine.addTotal(emittedTotal.contents, 1);
                // Every work adds exactly 1, so if emittedTotal was 1000 before this work it
                // becomes 1001 here and the failure is recorded.
                if (emittedTotal.contents > 1000)
                {
                    format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
                    CoreEngine.recordExpandedWorkBudgetFailure(failure, systemIndex, flowIndex, FSharpOption<int>.Some(ix), null, FSharpFunc<string, string>.InvokeFast<string>(format, scopePath, wk.Name), "Project contains more than 1000 expanded Works; SPEC-00 section 8.1 forbids a partial model.");
                }
            }
        }
    }

    /// <summary>
    /// Returns one list of binding maps per item, plus a flag that every ExpandGroupItem call
    /// shares. The flag starts false, and whatever state the items leave it in is returned.
    /// </summary>
    internal static Tuple<FSharpList<FSharpList<FSharpMap<string, int>>>, bool> expandGroupItems(FSharpList<WorkDecl> works, FSharpList<EndpointItem> items)
    {
        FSharpRef<bool> dropped = new FSharpRef<bool>(false);
        FSharpList<FSharpList<FSharpMap<string, int>>> results = ListModule.Map<EndpointItem, FSharpList<FSharpMap<string, int>>>(new CoreEngine.ExpandGroupItem(works, dropped), items);
        return new Tuple<FSharpList<FSharpList<FSharpMap<string, int>>>, bool>(results, dropped.contents);
    }

    internal static FSharpList<FSharpMap<string, int>> expandLines(FSharpMap<string, int> initial, FSharpList<FSharpList<FSharpMap<string, int>>> unitLists)
    {
        // The fold starts from a single line holding initial, so an empty unitLists gives exactly
        // [initial] and a length of 1. ExtendLines combines each unit list with the lines built so
        // far.
        return ListModule.Fold<FSharpList<FSharpMap<string, int>>, FSharpList<FSharpMap<string, int>>>
        (
            CoreEngine.ExtendLines.Instance,
            FSharpList<FSharpMap<string, int>>.Cons
            (
                initial,
                FSharpList<FSharpMap<string, int>>.Empty
            ),
            unitLists
        );
    }

    /// <summary>
    /// Counts how many concrete links one causal link expands to. Each source and target pairing
    /// has its own rule.
    /// </summary>
    internal static int linkInstanceCount(FSharpList<WorkDecl> works, CausalLink lnk)
    {
        Endpoint source = lnk.Source;
        Endpoint target = lnk.Target;
        if (source is Endpoint.GroupEndpoint sourceGroup)
        {
            if (target is Endpoint.GroupEndpoint targetGroup)
            {
                Tuple<FSharpList<FSharpList<FSharpMap<string, int>>>, bool> sourceLines = expandGroupItems(works, sourceGroup.item);
                Tuple<FSharpList<FSharpList<FSharpMap<string, int>>>, bool> targetLines = expandGroupItems(works, targetGroup.item);
                // Full expansion happens only when either side reported the flag. Otherwise the
                // group-to-group link counts as one.
                if (sourceLines.Item2 || targetLines.Item2)
                {
                    int total = 0;
                    // Each source line's bindings seed the target expansion, so a target line is
                    // counted once per compatible source line.
                    foreach (FSharpMap<string, int> bindings in expandLines(MapModule.Empty<string, int>(), sourceLines.Item1))
                    {
                        // When the total passes 10000, the loop keeps running but no further lines
                        // are added.
                        if (total <= 10000)
                        {
                            total = CoreEngine.addCapped(total, expandLines(bindings, targetLines.Item1).Length);
                        }
                    }
                    return total;
                }
                return 1;
            }
            if (target is Endpoint._ExitEndpoint)
            {
                Tuple<FSharpList<FSharpList<FSharpMap<string, int>>>, bool> exitLines = expandGroupItems(works, sourceGroup.item);
                if (exitLines.Item2)
                {
                    return expandLines(MapModule.Empty<string, int>(), exitLines.Item1).Length;
                }
                return 1;
            }
            // Any endpoint that is neither a group nor an exit is cast to a single endpoint, and
            // any other case would throw InvalidCastException.
            Endpoint.SingleEndpoint targetSingle = (Endpoint.SingleEndpoint)target;
            Tuple<FSharpList<FSharpList<FSharpMap<string, int>>>, bool> groupLines = expandGroupItems(works, sourceGroup.item);
            Tuple<FSharpList<Tuple<string, FSharpMap<string, int>>>, bool, bool> targetRefs = expandRefWithBindings(works, targetSingle.item.Ref);
            // If either side reported the flag, the group lines are expanded once per target row,
            // starting from that row's bindings. Otherwise the count is the number of target rows.
            if (groupLines.Item2 || targetRefs.Item3)
            {
                int total = 0;
                foreach (Tuple<string, FSharpMap<string, int>> row in targetRefs.Item1)
                {
                    if (total <= 10000)
                    {
                        total = CoreEngine.addCapped(total, expandLines(row.Item2, groupLines.Item1).Length);
                    }
                }
                return total;
            }
            return targetRefs.Item1.Length;
        }
        if (source is Endpoint._ExitEndpoint)
        {
            // An exit source always counts as one link, whatever the target.
            return 1;
        }
        Endpoint.SingleEndpoint sourceSingle = (Endpoint.SingleEndpoint)source;
        if (target is Endpoint._ExitEndpoint)
        {
            return expandRefWithBindings(works, sourceSingle.item.Ref).Item1.Length;
        }
        if (target is Endpoint.GroupEndpoint singleTargetGroup)
        {
            Tuple<FSharpList<Tuple<string, FSharpMap<string, int>>>, bool, bool> singleRefs = expandRefWithBindings(works, sourceSingle.item.Ref);
            Tuple<FSharpList<FSharpList<FSharpMap<string, int>>>, bool> singleTargetLines = expandGroupItems(works, singleTargetGroup.item);
            // This mirrors the group-to-single case with the roles swapped, and the source rows
            // seed the target group's expansion.
            if (singleRefs.Item3 || singleTargetLines.Item2)
            {
                int total = 0;
                foreach (Tuple<string, FSharpMap<string, int>> row in singleRefs.Item1)
                {
                    if (total <= 10000)
                    {
                        total = CoreEngine.addCapped(total, expandLines(row.Item2, singleTargetLines.Item1).Length);
                    }
                }
                return total;
            }
            return singleRefs.Item1.Length;
        }
        Endpoint.SingleEndpoint targetItem = (Endpoint.SingleEndpoint)target;
        Tuple<FSharpList<Tuple<string, FSharpMap<string, int>>>, bool, bool> sourceRefs = expandRefWithBindings(works, sourceSingle.item.Ref);
        Tuple<FSharpList<Tuple<string, FSharpMap<string, int>>>, bool, bool> targetItemRefs = expandRefWithBindings(works, targetItem.item.Ref);
        FSharpList<Tuple<string, FSharpMap<string, int>>> sourceRows = sourceRefs.Item1;
        FSharpList<Tuple<string, FSharpMap<string, int>>> targetRows = targetItemRefs.Item1;
        // When either side reports the flag, pairs are counted by matching bindings through
        // boundPairCount instead of by row counts alone.
        if (sourceRefs.Item3 || targetItemRefs.Item3)
        {
            return CoreEngine.boundPairCount(ListModule.Map<Tuple<string, FSharpMap<string, int>>, FSharpMap<string, int>>(CoreEngine.RightBindings.Instance, sourceRows), ListModule.Map<Tuple<string, FSharpMap<string, int>>, FSharpMap<string, int>>(CoreEngine.RightBindings.Instance, targetRows));
        }
        // Equal row counts above one pair up position by position, so 3 sources and 3 targets give
        // 3 links. Any other shape is left to pairCount.
        if (sourceRows.Length == targetRows.Length && sourceRows.Length > 1)
        {
            return sourceRows.Length;
        }
        return CoreEngine.pairCount(sourceRows.Length, targetRows.Length);
    }
}
