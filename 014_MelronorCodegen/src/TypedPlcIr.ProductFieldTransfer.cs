/*
 * Builds conflict relations between works and edge groups, groups them into connected components,
 * and emits guarded PLC assignment rungs that pass product-field tokens from a work to its peer
 * works. EdgeGroupsConflict2 and WorkConflictsWithEdgeGroup are pairwise tests built on edge
 * work-id sets and conflict predicates. CollectConnectedComponents runs a breadth-first search
 * over works and edge groups as one graph. Its visited arrays and component list belong to the
 * caller and carry over between calls, so repeated calls with different seeds split everything
 * into separate components. AddProductFieldTransferRungs is independent of the search and only
 * appends to the rung list it is given.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Two groups conflict when they share a work id or an endpoint key, when a work of a has a
        /// conflict partner among b's works (per AnyConflictPartner), or when any arbitration zone
        /// matches both work sets. The cheap set intersections are tested first; || stops at the
        /// first true test.
        /// </summary>
        internal static bool EdgeGroupsConflict2(
                    FSharpMap<string, IrWork> byWorkId,
                    FSharpMap<string, FSharpList<string>> mutexPeersById,
                    FSharpMap<string, FSharpList<IrWork>> passivePeersById,
                    FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb,
                    IrEdgeGroup a,
                    IrEdgeGroup b)
        {
            // Groups with the same EdgeIndex are treated as the same group, so a group is never
            // reported as conflicting with itself.
            if (a.EdgeIndex == b.EdgeIndex)
                return false;

            // Work-id sets are built once here and reused by every test below, including the
            // partner and zone predicates.
            var worksA = VendorUserFbIr.EdgeWorkIdSet(byWorkId, a);
            var worksB = VendorUserFbIr.EdgeWorkIdSet(byWorkId, b);

            // Example: if worksA = {W1, W2} and worksB = {W2}, the first intersection is
            // non-empty, so the result is true without checking endpoints, partners or zones.
            return !SetModule.Intersect(worksA, worksB).IsEmpty
                   || !SetModule.Intersect(VendorUserFbIr.EdgeEndpointKeySet(a), VendorUserFbIr.EdgeEndpointKeySet(b)).IsEmpty
                   || SetModule.Exists(
                       new AnyConflictPartner(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, worksB),
                       worksA)
                   || ListModule.Exists(new ZoneConflictPredicate(worksA, worksB), zonesIndexedForArb);
        }

        /// <summary>
        /// A work conflicts with an edge group if it is itself one of the group's works, or if any
        /// of the group's works passes PassivePeerArbitrationCheck built for that work.
        /// </summary>
        internal static bool WorkConflictsWithEdgeGroup(
                    FSharpMap<string, IrWork> byWorkId,
                    FSharpMap<string, FSharpList<string>> mutexPeersById,
                    FSharpMap<string, FSharpList<IrWork>> passivePeersById,
                    FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb,
                    IrWork w,
                    IrEdgeGroup ed)
        {
            var edgeWorkIds = VendorUserFbIr.EdgeWorkIdSet(byWorkId, ed);

            // Direct membership is checked first because it is a single set lookup; the peer check
            // then runs over each edge work until one matches.
            return edgeWorkIds.Contains(w.Id)
                   || SetModule.Exists(
                       new PassivePeerArbitrationCheck(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, w),
                       edgeWorkIds);
        }

        /// <summary>
        /// Breadth-first search from an optional work seed (an index into worksUidSorted) and an
        /// optional edge seed (an index into nonExplicitEdges), following work–work, work–edge,
        /// edge–work and edge–edge conflicts. nw and ne must be the lengths of worksUidSorted and
        /// nonExplicitEdges, and visW and visE must be at least that long. Nodes already marked in
        /// visW or visE are skipped, so they are never added to a second component. If both seeds
        /// are absent or already visited, an empty component is still appended to comps.
        /// </summary>
        internal static void CollectConnectedComponents(
                    FSharpMap<string, IrWork> byWorkId,
                    IrWork[] worksUidSorted,
                    FSharpMap<string, FSharpList<string>> mutexPeersById,
                    FSharpMap<string, FSharpList<IrWork>> passivePeersById,
                    FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb,
                    IrEdgeGroup[] nonExplicitEdges,
                    FSharpMap<string, int> uidRankByWorkId,
                    int nw,
                    int ne,
                    bool[] visW,
                    bool[] visE,
                    List<Tuple<FSharpList<IrWork>, FSharpList<IrEdgeGroup>>> comps,
                    FSharpOption<int> seedWOpt,
                    FSharpOption<int> seedEOpt)
        {
            // accW and accE collect the members of this component in discovery order; they are
            // sorted only at the end.
            var accW = new List<IrWork>();
            var accE = new List<IrEdgeGroup>();
            // Choice1Of2 carries a work index and Choice2Of2 an edge-group index, so one queue
            // holds both kinds of node.
            var q = new Queue<FSharpChoice<int, int>>();

            // A node is marked visited when it is enqueued, not when it is dequeued, so each node
            // enters the queue at most once.
            if (seedWOpt != null)
            {
                var f = seedWOpt.Value;
                if (!visW[f])
                {
                    visW[f] = true;
                    q.Enqueue(FSharpChoice<int, int>.NewChoice1Of2(f));
                }
            }

            // Both seeds may be given; they then start the search together and end up in the same
            // component.
            if (seedEOpt != null)
            {
                var fi = seedEOpt.Value;
                if (!visE[fi])
                {
                    visE[fi] = true;
                    q.Enqueue(FSharpChoice<int, int>.NewChoice2Of2(fi));
                }
            }

            // Each dequeued node scans every work and every edge group, so one component costs on
            // the order of (nw + ne) conflict tests per member.
            while (q.Count > 0)
            {
                var item = q.Dequeue();
                FSharpChoice<int, int>.Choice1Of2 f;
                FSharpChoice<int, int>.Choice2Of2 item1;
                // Work node: record it, then enqueue every unvisited work and edge group that
                // conflicts with it.
                if (item is FSharpChoice<int, int>.Choice1Of2)
                {
                    f = (FSharpChoice<int, int>.Choice1Of2)item;
                    var i = f.Item;

                    var wi = worksUidSorted[i];
                    accW.Add(wi);

                    // Example: seed work 0 conflicts with work 2 and edge group 1. Both are marked
                    // and queued here and below, and edge group 1 later pulls in its own works.
                    for (var j = 0; j <= nw - 1; j++)
                    {
                        if (!visW[j] && WorkConflicts(mutexPeersById, passivePeersById, zonesIndexedForArb, wi, worksUidSorted[j]))
                        {
                            visW[j] = true;
                            q.Enqueue(FSharpChoice<int, int>.NewChoice1Of2(j));
                        }
                    }

                    // Work–edge conflicts use WorkConflictsWithEdgeGroup, so an edge group
                    // containing this work is always reached.
                    for (var j = 0; j <= ne - 1; j++)
                    {
                        if (!visE[j] && WorkConflictsWithEdgeGroup(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, wi,
                                nonExplicitEdges[j]))
                        {
                            visE[j] = true;
                            q.Enqueue(FSharpChoice<int, int>.NewChoice2Of2(j));
                        }
                    }

                    continue;
                }

                // Edge node: record the group, then reach its works and every edge group it
                // conflicts with.
                item1 = (FSharpChoice<int, int>.Choice2Of2)item;
                var j1 = item1.Item;
                var ed = nonExplicitEdges[j1];
                accE.Add(ed);


                // The group's works are mapped back to search indices through uidRankByWorkId.
                var ws = GetEdgeGroupWorks(byWorkId, ed);

                {
                    var xs = ws;
                    var src = xs.TailOrNull;
                    // The loop stops when the tail is null, which happens at the empty end cell,
                    // so each non-empty cell is visited exactly once.
                    while (src != null)
                    {
                        var wx = xs.HeadOrDefault;

                        // Works with no rank are not search nodes and are skipped entirely.
                        var fi = MapModule.TryFind(wx.Id, uidRankByWorkId);
                        if (fi != null)
                        {
                            var r = fi.Value;
                            if (!visW[r])
                            {
                                visW[r] = true;
                                q.Enqueue(FSharpChoice<int, int>.NewChoice1Of2(r));
                            }

                            // This scan runs for the ranked work even when that work was already
                            // visited. It finds works that conflict with the edge group's members
                            // before those members are dequeued.
                            for (var j = 0; j <= nw - 1; j++)
                            {
                                if (!visW[j] && WorkConflicts(mutexPeersById, passivePeersById, zonesIndexedForArb,
                                        worksUidSorted[r], worksUidSorted[j]))
                                {
                                    visW[j] = true;
                                    q.Enqueue(FSharpChoice<int, int>.NewChoice1Of2(j));
                                }
                            }
                        }


                        xs = src;
                        src = xs.TailOrNull;
                    }
                }

                // Edge–edge conflicts are resolved through EdgeGroupsConflict.
                for (var j = 0; j <= ne - 1; j++)
                {
                    if (!visE[j] && EdgeGroupsConflict(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, ed,
                            nonExplicitEdges[j]))
                    {
                        visE[j] = true;
                        q.Enqueue(FSharpChoice<int, int>.NewChoice2Of2(j));
                    }
                }
            }

            // Works are sorted by the two-string key from WorkSortKeys and edge groups by
            // EdgeIndex, so the component's contents do not depend on the order in which they were
            // discovered.
            comps.Add(new Tuple<FSharpList<IrWork>, FSharpList<IrEdgeGroup>>(
                SeqModule.ToList(
                    SeqModule.SortBy<IrWork, Tuple<string, string>>(WorkSortKeys.Instance, accW)),
                SeqModule.ToList(
                    SeqModule.SortBy(FuncConvert.FromFunc<IrEdgeGroup, int>(e => e.EdgeIndex), accE))));
        }

        /// <summary>
        /// For each peer work and each declared product field held by both w and the peer, emits
        /// ASSIGN rungs gated by the Boolean grantSym. The rungs copy the field value, ownership
        /// flag and measured flag from w to the peer, clear the peer's write mask, and publish the
        /// value to the field's global symbol. Every rung is attributed to w and tagged with stage.
        /// wTokOwn, wTokMeas and wTokWm are read with the indexer, so they must hold an entry for
        /// every (work id, field) pair that wTokField holds; a missing one throws
        /// KeyNotFoundException.
        /// </summary>
        internal static void AddProductFieldTransferRungs(
                    List<PlcRungSpec> rungs,
                    HashSet<string> productFieldIsTriBool,
                    Dictionary<string, string> tokMeasByName,
                    FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList,
                    Dictionary<Tuple<string, string>, string> wTokField,
                    Dictionary<Tuple<string, string>, string> wTokOwn,
                    Dictionary<Tuple<string, string>, string> wTokMeas,
                    Dictionary<Tuple<string, string>, string> wTokWm,
                    string stage,
                    IrWork w,
                    IrWork targetCmd,
                    IrWork obsWork,
                    string grantSym,
                    Unit unitVar)
        {
            // Peers are targetCmd and obsWork, deduplicated by Id, with w itself removed. Example:
            // when targetCmd is w, only obsWork remains, and when both share an Id, only one
            // remains.
            var neStatusPeers =
                ListModule.Filter(FuncConvert.FromFunc<IrWork, bool>(peer => peer.Id != w.Id),
                    ListModule.DistinctBy(FuncConvert.FromFunc<IrWork, string>(peer => peer.Id),
                        FSharpList<IrWork>.Cons(targetCmd, FSharpList<IrWork>.Cons(obsWork, FSharpList<IrWork>.Empty))));

            {
                var xs = neStatusPeers;
                var src = xs.TailOrNull;
                // Outer loop over the zero, one or two peers, using the same tail-null walk over
                // the F# list.
                while (src != null)
                {
                    var w2 = xs.HeadOrDefault;

                    {
                        var xs2 = declaredProductFieldList;
                        var src2 = xs2.TailOrNull;
                        // Each entry of declaredProductFieldList is (field name, scalar kind,
                        // global symbol).
                        while (src2 != null)
                        {
                            var _arg2 = xs2.HeadOrDefault;

                            var psym = _arg2.Item3;
                            var f = _arg2.Item1;
                            var pk = _arg2.Item2;

                            // A field is transferred only if both works have a field token for it;
                            // only this dictionary is checked before the lookups below.
                            if (wTokField.ContainsKey(new Tuple<string, string>(w.Id, f))
                                && wTokField.ContainsKey(new Tuple<string, string>(w2.Id, f)))
                            {
                                // rhsL is computed once and used both for the peer's field token
                                // and for the global symbol, so both receive the same expression.
                                var rhsL = ProductFieldValueExpression(productFieldIsTriBool, f, pk, wTokField[new Tuple<string, string>(w.Id, f)]);

                                AddPlcRung(rungs, stage, wTokField[new Tuple<string, string>(w2.Id, f)], rhsL,
                                    FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,
                                        ScalarKind.BooleanKind,
                                        "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w),
                                    FSharpFunc<string, string>
                                        .InvokeFast(
                                            PrintfModule.PrintFormatToStringThen<
                                                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                                                new PrintfFormat<
                                                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,
                                                    Unit, string, string, Tuple<string, string, string>>("%s → %s 호출 제품필드 %s 전달")),
                                        w.SourceName, w2.SourceName, f));

                                // Ownership flag: the peer's own token takes w's own token as a
                                // BOOL reference.
                                AddPlcRung(rungs, stage, wTokOwn[new Tuple<string, string>(w2.Id, f)],
                                    ScalarExpression.NewScalarBoundReference(wTokOwn[new Tuple<string, string>(w.Id, f)],
                                        ScalarKind.BooleanKind, "BOOL"),
                                    FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,
                                        ScalarKind.BooleanKind,
                                        "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w),
                                    FSharpFunc<string, string>
                                        .InvokeFast(
                                            PrintfModule.PrintFormatToStringThen<
                                                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                                                new PrintfFormat<
                                                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,
                                                    Unit, string, string, Tuple<string, string, string>>("%s → %s 호출 제품필드보유 %s 전달")),
                                        w.SourceName, w2.SourceName, f));

                                // Measured flag: the peer's measurement token takes w's
                                // measurement token.
                                AddPlcRung(rungs, stage, wTokMeas[new Tuple<string, string>(w2.Id, f)],
                                    ScalarExpression.NewScalarBoundReference(wTokMeas[new Tuple<string, string>(w.Id, f)],
                                        ScalarKind.BooleanKind, "BOOL"),
                                    FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,
                                        ScalarKind.BooleanKind,
                                        "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w),
                                    FSharpFunc<string, string>
                                        .InvokeFast(
                                            PrintfModule.PrintFormatToStringThen<
                                                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                                                new PrintfFormat<
                                                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,
                                                    Unit, string, string, Tuple<string, string, string>>("%s → %s 호출 제품필드측정 %s 전달")),
                                        w.SourceName, w2.SourceName, f));

                                // The peer's write-mask token is set to the literal false, not
                                // copied from w.
                                AddPlcRung(rungs, stage, wTokWm[new Tuple<string, string>(w2.Id, f)],
                                    ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)),
                                    FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,
                                        ScalarKind.BooleanKind,
                                        "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w),
                                    FSharpFunc<string, string>
                                        .InvokeFast(
                                            PrintfModule.PrintFormatToStringThen<
                                                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                                                new PrintfFormat<
                                                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,
                                                    Unit, string, string, Tuple<string, string, string>>("%s → %s 호출 쓰기마스크 %s 초기화")),
                                        w.SourceName, w2.SourceName, f));

                                // The global product-field symbol psym receives the same value as
                                // the peer's field token. With two peers, this rung is emitted
                                // once per peer with the same right-hand side.
                                AddPlcRung(rungs, stage, psym, rhsL,
                                    FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,
                                        ScalarKind.BooleanKind,
                                        "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w),
                                    FSharpFunc<string, string>
                                        .InvokeFast(
                                            PrintfModule.PrintFormatToStringThen<
                                                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                                                new PrintfFormat<
                                                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,
                                                    Unit, string, string, Tuple<string, string, string>>("%s → %s 전역 %s 전달")),
                                        w.SourceName, w2.SourceName, f));

                                // The global measurement symbol is written only for fields that
                                // have an entry in tokMeasByName; fields without one get no rung
                                // here.
                                if (tokMeasByName.TryGetValue(f, out var m))
                                    AddPlcRung(rungs, stage, m,
                                        ScalarExpression.NewScalarBoundReference(wTokMeas[new Tuple<string, string>(w.Id, f)],
                                            ScalarKind.BooleanKind, "BOOL"),
                                        FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,
                                            ScalarKind.BooleanKind,
                                            "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w),
                                        FSharpFunc<string, string>
                                            .InvokeFast(
                                                PrintfModule.PrintFormatToStringThen<
                                                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                                                    new PrintfFormat<
                                                        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,
                                                        Unit, string, string, Tuple<string, string, string>>("%s → %s 전역측정 %s 전달")),
                                            w.SourceName, w2.SourceName, f));
                            }


                            // Advance to the next declared field; the peer loop advances the same
                            // way below.
                            xs2 = src2;
                            src2 = xs2.TailOrNull;
                        }
                    }

                    xs = src;
                    src = xs.TailOrNull;
                }
            }
        }
    }
}
