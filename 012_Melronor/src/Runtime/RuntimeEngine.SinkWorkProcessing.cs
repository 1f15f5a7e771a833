/*
 * Handles the completion of a work during a scan and holds helpers for deciding and tracing edges.
 * ProcessSinkWork applies the work's token assignments and folds the resulting writes into shared
 * ownership and written-field maps. If the work is a product sink or scrap point still holding a
 * token root, it then clears that root and appends an EXIT or SCRAP trace event. The other methods
 * check whether an edge may fire (call sites, mutex and zone capacity, accepted sources), collect
 * source roots, and build edge trace events. Shared state lives in caller-owned FSharpRef cells;
 * every update here swaps in a new immutable map or set, so later calls in the same scan see it.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    internal static void ProcessSinkWork(ScanState state, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpMap<string, FSharpList<string>> forkPeersBySink, List<Tuple<IrWork, int, FSharpList<Tuple<string, ScalarValue>>>> recordedWrites, List<PartTraceEvent> traceEvents, FSharpRef<FSharpMap<string, ScalarValue>> lastTokenFields, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpSet<string>>> workOwn, FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm, FSharpRef<FSharpMap<string, int>> tokenNext, FSharpRef<FSharpMap<string, int>> tokenSpecNext, FSharpRef<int> exitCount, FSharpRef<FSharpMap<int, FSharpList<int>>> mergedSubRoots, FSharpRef<FSharpMap<int, FSharpList<int>>> batchSubRoots, FSharpRef<FSharpSet<int>> traceExitedRoots, FSharpRef<FSharpSet<int>> traceScrappedRoots, FSharpRef<FSharpMap<string, int>> midExec, FSharpRef<FSharpMap<string, int>> midTokenRoot, FSharpRef<FSharpMap<string, int>> midTokenSpec, IrWork wIr)
    {
        string workId = wIr.Id;
        int root;
        // Token assignments run only for works that have token ops; a work without them goes
        // straight to the exit and scrap checks.
        if (!wIr.TokenOps.IsEmpty)
        {
            int currentRoot;
            // The F# map indexer throws when the key is absent, so midTokenRoot and tokenNext must
            // already hold an entry for workId. A positive mid-execution root takes priority over
            // the next-token slot; 0 means none.
            if ((midTokenRoot.contents[workId] > 0))
            {
                currentRoot = midTokenRoot.contents[workId];
            }
            else
            {
                currentRoot = tokenNext.contents[workId];
            }
            // This root only tags the writes recorded below; it is reassigned from tokenNext
            // before the exit and scrap checks.
            root = currentRoot;
            // The assignments run on a one-element list holding just this work, starting from its
            // resolved token fields. The result is the updated field map plus the writes grouped
            // per work.
            Tuple<FSharpMap<string, ScalarValue>, FSharpList<Tuple<IrWork, FSharpList<Tuple<string, ScalarValue>>>>> applied = ClosedInitialGuard.applyTokenAssignmentsRecorded(guardEnv, finishOf, ResolveWorkTf(state, workTf, workId), FSharpList<IrWork>.Cons(wIr, FSharpList<IrWork>.Empty));
            FSharpList<Tuple<IrWork, FSharpList<Tuple<string, ScalarValue>>>> writesByWork = applied.Item2;
            FSharpMap<string, ScalarValue> tokenFields = applied.Item1;
            // Storing the new fields under workId lets the next resolve for this work start from
            // them rather than from the earlier fields.
            workTf.contents = MapModule.Add(workId, tokenFields, workTf.contents);
            FSharpSet<string> owned = ResolveWorkOwn(workOwn, workId);
            FSharpSet<string> written = ResolveWorkWm(workWm, workId);
            FSharpList<Tuple<IrWork, FSharpList<Tuple<string, ScalarValue>>>> remaining = writesByWork;
            while (remaining.IsCons)
            {
                FSharpList<Tuple<string, ScalarValue>> writes = remaining.Head.Item2;
                FSharpList<Tuple<string, ScalarValue>> pending = writes;
                while (pending.IsCons)
                {
                    Tuple<string, ScalarValue> write = pending.Head;
                    ScalarValue value = write.Item2;
                    string key = write.Item1;
                    string field;
                    // Keys may arrive with or without the "token." prefix. Both "token.color" and
                    // "color" reduce to field "color", so the owned and written sets use bare
                    // names.
                    if (key.StartsWith("token.", StringComparison.Ordinal))
                    {
                        field = key.Substring(6);
                    }
                    else
                    {
                        field = key;
                    }
                    owned = SetModule.Add(field, owned);
                    written = SetModule.Add(field, written);
                    // The prefix is re-added, so lastTokenFields is always keyed as "token.color"
                    // whichever form was written. A later write to the same field replaces the
                    // earlier value.
                    string tokenKey = "token." + field;
                    lastTokenFields.contents = MapModule.Add(tokenKey, value, lastTokenFields.contents);
                    pending = pending.TailOrNull;
                }
                // Only groups with at least one write are recorded, each tagged with this work and
                // the root chosen above.
                if (!writes.IsEmpty)
                {
                    recordedWrites.Add(new Tuple<IrWork, int, FSharpList<Tuple<string, ScalarValue>>>(wIr, root, writes));
                }
                remaining = remaining.TailOrNull;
            }
            // The accumulated sets are written back once, after every group has been folded in.
            workOwn.contents = MapModule.Add(workId, owned, workOwn.contents);
            workWm.contents = MapModule.Add(workId, written, workWm.contents);
        }
        root = tokenNext.contents[workId];
        // A sink with no entry in forkPeersBySink counts as done. With peers, one failing
        // TokenNextPredicate for this root is enough to hold the exit back.
        FSharpOption<FSharpList<string>> peers = MapModule.TryFind<string, FSharpList<string>>(workId, forkPeersBySink);
        bool peersDone;
        if ((peers != null && !(ListModule.ForAll<string>(new TokenNextPredicate(tokenNext, root), peers.Value))))
        {
            peersDone = false;
        }
        else
        {
            peersDone = true;
        }
        // Exit needs all three conditions: the work is a product sink, it still holds a positive
        // token root, and its peers are done. Because this branch returns, a work that is both a
        // sink and a scrap point exits rather than scraps.
        if ((productSinkWorks.Contains(workId) && ((tokenNext.contents[workId] > 0) && peersDone)))
        {
            root = tokenNext.contents[workId];
            int nextExitCount;
            // Saturating increment: 2147483646 becomes 2147483647, and at 2147483647 the count
            // stays put instead of overflowing.
            if ((exitCount.contents >= 2147483646))
            {
                nextExitCount = 2147483647;
            }
            else
            {
                nextExitCount = exitCount.contents + 1;
            }
            exitCount.contents = nextExitCount;
            // Zeroing all four slots releases the token. A later call for the same work then finds
            // tokenNext at 0 and skips both the exit and scrap branches.
            tokenNext.contents = MapModule.Add(workId, 0, tokenNext.contents);
            tokenSpecNext.contents = MapModule.Add(workId, 0, tokenSpecNext.contents);
            midTokenRoot.contents = MapModule.Add(workId, 0, midTokenRoot.contents);
            midTokenSpec.contents = MapModule.Add(workId, 0, midTokenSpec.contents);
            // The merged and batch descendants of the exiting root are deduplicated and sorted
            // ascending for the trace.
            FSharpList<int> mergedRoots = ListModule.Sort<int>(ListModule.Distinct<int>(descendantRoots(mergedSubRoots.contents, root)));
            FSharpList<int> batchRoots = ListModule.Sort<int>(ListModule.Distinct<int>(descendantRoots(batchSubRoots.contents, root)));
            // The event id reads, for example, "scan:3|complete:W7|exec:2|EXIT" for scan 3, uid
            // "W7" and execution 2.
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> exitFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, string, int>>("scan:%d|complete:%s|exec:%d|EXIT"));
            // midExec must also hold an entry for workId, since its indexer is read here both for
            // the id and for the exec list.
            traceEvents.Add(new PartTraceEvent(FSharpFunc<int, string>.InvokeFast<int, string>(new ExitFormatter(exitFormat), state.scanIndex, wIr.Uid, midExec.contents[workId]), state.scanIndex, wIr.Uid, 0, "complete", "EXIT", root, FSharpList<string>.Cons(workId, FSharpList<string>.Empty), FSharpList<string>.Empty, FSharpList<int>.Cons(midExec.contents[workId], FSharpList<int>.Empty), FSharpList<int>.Cons(root, FSharpList<int>.Empty), FSharpList<int>.Cons(root, FSharpList<int>.Empty), FSharpList<int>.Empty, FSharpList<int>.Empty, FSharpList<int>.Empty, FSharpList<int>.Cons(root, FSharpList<int>.Empty), batchRoots, mergedRoots, FSharpList<int>.Empty));
            // The exited root is remembered in the scan-wide set alongside the trace event.
            traceExitedRoots.contents = SetModule.Add(root, traceExitedRoots.contents);
            return;
        }
        // Scrap has no peer check and leaves exitCount unchanged; it only needs a scrap work that
        // still holds a positive root.
        if ((productScrapWorks.Contains(workId) && (tokenNext.contents[workId] > 0)))
        {
            root = tokenNext.contents[workId];
            tokenNext.contents = MapModule.Add(workId, 0, tokenNext.contents);
            tokenSpecNext.contents = MapModule.Add(workId, 0, tokenSpecNext.contents);
            midTokenRoot.contents = MapModule.Add(workId, 0, midTokenRoot.contents);
            midTokenSpec.contents = MapModule.Add(workId, 0, midTokenSpec.contents);
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> scrapFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, string, int>>("scan:%d|complete:%s|exec:%d|SCRAP"));
            // Unlike EXIT, the SCRAP event leaves the batch and merged lists empty and carries the
            // root only in its final list.
            traceEvents.Add(new PartTraceEvent(FSharpFunc<int, string>.InvokeFast<int, string>(new IntCurryAdapterAlt(scrapFormat), state.scanIndex, wIr.Uid, midExec.contents[workId]), state.scanIndex, wIr.Uid, 0, "complete", "SCRAP", root, FSharpList<string>.Cons(workId, FSharpList<string>.Empty), FSharpList<string>.Empty, FSharpList<int>.Cons(midExec.contents[workId], FSharpList<int>.Empty), FSharpList<int>.Cons(root, FSharpList<int>.Empty), FSharpList<int>.Empty, FSharpList<int>.Empty, FSharpList<int>.Empty, FSharpList<int>.Empty, FSharpList<int>.Empty, FSharpList<int>.Empty, FSharpList<int>.Empty, FSharpList<int>.Cons(root, FSharpList<int>.Empty)));
            traceScrappedRoots.contents = SetModule.Add(root, traceScrappedRoots.contents);
            return;
        }
    }
    /// <summary>
    /// Answers whether every call site targeting targetId is satisfied for targetExec, passing
    /// depth along to the per-site predicate.
    /// </summary>
    internal static bool AllCallSitesSatisfied(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, FSharpMap<string, WorkRuntimeState> snap, WorkIndex index, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget, FSharpMap<string, IrWork> worksById, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec, int depth, string targetId, int targetExec)
    {
        // Past depth 8 the check gives up and reports success, which caps how deep the per-site
        // checks can nest.
        if ((depth > 8))
        {
            return true;
        }
        FSharpOption<FSharpList<Tuple<string, int>>> callSites = MapModule.TryFind<string, FSharpList<Tuple<string, int>>>(targetId, incomingCallSitesByTarget);
        // A target that nothing calls has no constraints and is satisfied.
        if (callSites == null)
        {
            return true;
        }
        // ForAll stops at the first call site that fails the predicate.
        bool allSatisfied = ListModule.ForAll<Tuple<string, int>>(new CallSitePredicate(observer, ir, state, snap, index, guardEnv, finishOf, resolvedCallsByWork, incomingCallSitesByTarget, worksById, workTf, pendingEdgeTf, observationOrdinal, nextCallCmdExec, depth, targetExec), callSites.Value);
        return allSatisfied;
    }
    /// <summary>
    /// Decides whether an edge's targets may start without breaking any mutex or zone capacity
    /// limit.
    /// </summary>
    internal static bool AreMutexesAvailable(ControlProjectIr ir, FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, bool>> startSig, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpSet<string>> admissionReserved, IrEdgeGroup edge)
    {
        // Only targets that pass SnapFilter against the snapshot are named, and the names go into
        // a set for the admission checks.
        FSharpList<string> targetNames = ListModule.Map<EndpointItem, string>(EndpointNamer.Instance, ListModule.Filter<EndpointItem>(new SnapFilter(snap), edge.Targets));
        FSharpSet<string> targets = new FSharpSet<string>(targetNames);
        bool mutexesOk = ListModule.ForAll<IrMutex>(new MutexAdmissionCheck(snap, startSig, resetSig, selfRearm, admissionReserved, targets), ir.Mutexes);
        bool zonesOk = ListModule.ForAll<IrZoneMutex>(new ZoneCapacityCheck(snap, startSig, resetSig, selfRearm, admissionReserved, targets), ir.ZoneMutexes);
        // Both checks have already run before this test, so zone checks are evaluated even when a
        // mutex has failed. The result is true only if both pass.
        if (mutexesOk)
        {
            return zonesOk;
        }
        return false;
    }
    /// <summary>
    /// Linear scan that stops at the first equal string; an empty list gives false.
    /// </summary>
    internal static bool ContainsString<TContext>(string value, TContext context, FSharpList<string> xs1)
    {
        FSharpList<string> rest = xs1;
        while (rest.IsCons)
        {
            if (string.Equals(value, rest.Head))
            {
                return true;
            }
            rest = rest.TailOrNull;
        }
        return false;
    }
    /// <summary>
    /// Same scan for ints, comparing with ==.
    /// </summary>
    internal static bool ContainsInt<TContext>(int value, TContext context, FSharpList<int> xs1)
    {
        FSharpList<int> rest = xs1;
        while (rest.IsCons)
        {
            if ((value == rest.Head))
            {
                return true;
            }
            rest = rest.TailOrNull;
        }
        return false;
    }
    /// <summary>
    /// Behaves exactly like ContainsInt: linear scan, first match returns true.
    /// </summary>
    internal static bool ContainsIntValue<TContext>(int value, TContext context, FSharpList<int> xs1)
    {
        FSharpList<int> rest = xs1;
        while (rest.IsCons)
        {
            if ((value == rest.Head))
            {
                return true;
            }
            rest = rest.TailOrNull;
        }
        return false;
    }
    /// <summary>
    /// Maps each source to its root through the snapshot and keeps those passing
    /// IsPositiveRootPredicate. It then removes duplicates and sorts, so roots [3,1,3] become
    /// [1,3].
    /// </summary>
    internal static FSharpList<int> GetSourceRoots(FSharpMap<string, WorkRuntimeState> snap, FSharpList<EndpointItem> sources)
    {
        return ListModule.Sort<int>(ListModule.Distinct<int>(ListModule.Filter<int>(IsPositiveRootPredicate.Shared, ListModule.Map<EndpointItem, int>(new SnapshotTokenSelector(snap), sources))));
    }
    /// <summary>
    /// The kind decides which root lists the event carries. TRANSFER keeps mergedRoots; DROP keeps
    /// droppedRoots and their merged sub-roots; EXIT keeps exitedRoots and their batch and merged
    /// sub-roots. Any other kind leaves all of these empty.
    /// </summary>
    internal static void AddEdgeTraceEvent(ScanState state, List<PartTraceEvent> traceEvents, IrEdgeGroup ed, FSharpList<int> sourceRoots, FSharpList<int> retainedRoots, FSharpList<int> droppedRoots, FSharpList<int> mergedRoots, FSharpList<string> targetWorks, FSharpList<int> exitedRoots, FSharpList<int> sourceExecIds, FSharpRef<FSharpMap<int, FSharpList<int>>> mergedSubRoots, FSharpRef<FSharpMap<int, FSharpList<int>>> batchSubRoots, FSharpRef<int> primaryRoot, string kind)
    {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<int, string, int, string, string>>("scan:%d|edge:%s:%d|exec:%s|%s"));
        IntPartialClosure formatter = new IntPartialClosure(format);
        FSharpList<string> execIds = ListModule.Map<int, string>(ExecIdFormatter.Instance, sourceExecIds);
        // The exec ids are joined with commas, so scan 4 on edge "E1" index 2 with kind DROP
        // yields "scan:4|edge:E1:2|exec:…|DROP".
        string eventId = FSharpFunc<int, string>.InvokeFast<int, string, string, string>(formatter, state.scanIndex, ed.Uid, ed.EdgeIndex, StringModule.Concat(",", execIds), kind);
        int scanIndex = state.scanIndex;
        string edgeUid = ed.Uid;
        int edgeIndex = ed.EdgeIndex;
        string opSymbol = ed.Op.Symbol;
        FSharpList<string> sourceNames = ListModule.Map<EndpointItem, string>(EndpointRefSelector4.Instance, ed.Sources);
        FSharpList<int> transferRoots;
        if (string.Equals(kind, "TRANSFER"))
        {
            transferRoots = mergedRoots;
        }
        else
        {
            transferRoots = FSharpList<int>.Empty;
        }
        FSharpList<int> dropRoots;
        if (string.Equals(kind, "DROP"))
        {
            dropRoots = droppedRoots;
        }
        else
        {
            dropRoots = FSharpList<int>.Empty;
        }
        FSharpList<int> dropSubRoots;
        if (string.Equals(kind, "DROP"))
        {
            dropSubRoots = MergedSubRootsOf(mergedSubRoots, droppedRoots);
        }
        else
        {
            dropSubRoots = FSharpList<int>.Empty;
        }
        FSharpList<int> exitRoots;
        if (string.Equals(kind, "EXIT"))
        {
            exitRoots = exitedRoots;
        }
        else
        {
            exitRoots = FSharpList<int>.Empty;
        }
        FSharpList<int> exitMergedSubRoots;
        if (string.Equals(kind, "EXIT"))
        {
            exitMergedSubRoots = MergedSubRootsOf(mergedSubRoots, exitedRoots);
        }
        else
        {
            exitMergedSubRoots = FSharpList<int>.Empty;
        }
        // The primary root is read from the shared cell at the moment the event is built.
        int primary = primaryRoot.contents;
        FSharpList<int> exitBatchSubRoots;
        if (string.Equals(kind, "EXIT"))
        {
            exitBatchSubRoots = BatchSubRootsOf(batchSubRoots, exitedRoots);
        }
        else
        {
            exitBatchSubRoots = FSharpList<int>.Empty;
        }
        traceEvents.Add(new PartTraceEvent(eventId, scanIndex, edgeUid, edgeIndex, opSymbol, kind, primary, sourceNames, targetWorks, sourceExecIds, sourceRoots, retainedRoots, transferRoots, dropRoots, dropSubRoots, exitRoots, exitBatchSubRoots, exitMergedSubRoots, FSharpList<int>.Empty));
    }
    /// <summary>
    /// Sources are compared against acceptedStarts under one of three rules, picked by edge kind.
    /// </summary>
    internal static bool IsEdgeAccepted(ControlProjectIr ir, FSharpRef<FSharpSet<string>> acceptedStarts, IrEdgeGroup ed)
    {
        // An edge with no sources is never accepted, even though ForAll on an empty list would
        // return true.
        if ((ed.Sources.IsEmpty))
        {
            return false;
        }
        // Explicit resets are tested before the op, so they always require every source to pass
        // AcceptedStartFilter.
        if ((ed.IsExplicitReset))
        {
            return ListModule.ForAll<EndpointItem>(new AcceptedStartFilter(acceptedStarts), ed.Sources);
        }
        CausalOp op = ed.Op;
        CausalOp tokenReset = CausalOp.TokenReset;
        // Only under language version "ds2/v2" does a token-reset edge that is not a self-cycle
        // accept when any single source matches.
        if (((op.Equals(tokenReset, LanguagePrimitives.GenericEqualityComparer) && !(ed.IsSelfCycle)) && string.Equals(ir.LanguageVersion, "ds2/v2")))
        {
            return ListModule.Exists<EndpointItem>(new AcceptedStartMatcher(acceptedStarts), ed.Sources);
        }
        // Every other edge requires all of its sources to pass AcceptedStartChecker.
        return ListModule.ForAll<EndpointItem>(new AcceptedStartChecker(acceptedStarts), ed.Sources);
    }
}
