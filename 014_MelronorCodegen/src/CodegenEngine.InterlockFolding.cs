/*
 * Folds a chain of works into one flat list of token assignment ops, gathers the interlock
 * expressions that a folded unit must keep, and provides predicates that test mutex and edge
 * conditions on a work. ResolveWorkTokenOps walks the path from an entry work to an observed work
 * and recurses into called works. It returns None on the first call, field write or reference it
 * cannot fold. BuildInterlockSets creates two accumulators and their index maps and fills them
 * through AddScopedInterlock, AddUniqueInterlock and the recursive CollectReachableInterlocks,
 * which share one visited set so that each work is expanded at most once per build. The predicates
 * near the end combine edge and mutex lookups over ir into yes/no answers about a single work.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// Returns Some with the (work, op) pairs that replace the chain from eW to oW, or None
        /// (null) when the chain cannot be folded. Works on the path are handled in path order.
        /// Within each work, ops taken from its resolved calls come first, in call order, followed
        /// by the work's own TokenOps. seenW holds the ids of works already being expanded on the
        /// current recursion path.
        /// </summary>
        internal static FSharpOption<FSharpList<Tuple<IrWork, TokenAssignOp>>> ResolveWorkTokenOps(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, FSharpFunc<string, FSharpList<string>> parseExprRefs, FSharpFunc<string, FSharpFunc<string, bool>> refAllowedInCut, FSharpSet<string> seenW, IrWork eW, IrWork oW)
        {
            // A work that is already on the recursion path means the calls loop back on
            // themselves, so folding is refused instead of recursing without end.
            if (SetModule.Contains<string>((eW).Id, seenW))
            {
                return null;
            }
            else
            {
                // If FindWorkChain finds no path from eW to oW, nothing can be folded.
                FSharpOption<FSharpList<IrWork>> _pathResult = FindWorkChain(ir, origWorksById, seenW, eW, oW);
                if (_pathResult != null)
                {
                    FSharpOption<FSharpList<IrWork>> _pathOpt = _pathResult;
                    FSharpList<IrWork> path = _pathOpt.Value;
                    List<Tuple<IrWork, TokenAssignOp>> chainAccList = new List<Tuple<IrWork, TokenAssignOp>>();
                    // forchainFlag becomes false on the first failure. Later iterations then do no
                    // work, and the method returns None at the end.
                    bool forchainFlag = true;
                    for (var _chainIter = path; _chainIter is not null && !_chainIter.IsEmpty; _chainIter = _chainIter.TailOrNull)
                    {
                        IrWork c = _chainIter.HeadOrDefault;
                        if (forchainFlag)
                        {
                            // This per-work buffer holds the ops taken from c's calls. It is
                            // copied into the result only if every call of c resolves.
                            List<Tuple<IrWork, TokenAssignOp>> acId_chainAccList = new List<Tuple<IrWork, TokenAssignOp>>();
                            // dstFrag holds the fields already written by earlier calls of this
                            // same work c. It starts empty for each work on the path.
                            FSharpSet<string> dstFrag = SetModule.Empty<string>();
                            FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> hits = resolveCallSpecs(ir, c);
                            for (var _hitsIter = hits; _hitsIter is not null && !_hitsIter.IsEmpty; _hitsIter = _hitsIter.TailOrNull)
                            {
                                Tuple<IrCallSpec, string, FSharpList<int>> _arg1_ = _hitsIter.HeadOrDefault;
                                string bId = _arg1_.Item2;
                                IrCallSpec cs = _arg1_.Item1;
                                // Once the fold has failed, the remaining hits are skipped.
                                if (!forchainFlag)
                                {
                                    continue;
                                }
                                // Conditional and reuse-completed calls are never inlined. Such a
                                // call is passed over, unless CheckTargetLaunches reports that its
                                // target launches something, in which case the whole fold fails.
                                if (cs.WhenExpr != null || cs.ReuseCompleted)
                                {
                                    FSharpRef<bool> anyLaunches = new FSharpRef<bool>(false);
                                    HashSet<string> sources = new HashSet<string>(StringComparer.Ordinal);
                                    CodegenEngine.CheckTargetLaunches(origWorksById, sources, anyLaunches, bId);
                                    if (anyLaunches.contents)
                                    {
                                        forchainFlag = false;
                                    }
                                    continue;
                                }
                                // A target id that is missing from origWorksById cannot be
                                // expanded, so the fold fails.
                                FSharpOption<IrWork> _tgtResult = MapModule.TryFind<string, IrWork>(bId, origWorksById);
                                if (_tgtResult == null)
                                {
                                    forchainFlag = false;
                                    continue;
                                }
                                FSharpOption<IrWork> _tgtOpt = _tgtResult;
                                IrWork b = _tgtOpt.Value;
                                // The observed work for the recursive fold is found first by exact
                                // id, then by a qualified-id match over ir.Works. It falls back to
                                // the target b when the call names no observed work or when
                                // neither lookup finds it.
                                FSharpOption<string> _obs = cs.ObserveWorkIdOpt;
                                FSharpOption<IrWork> obsOpt;
                                if (_obs != null)
                                {
                                    string _obsv = _obs.Value;
                                    FSharpOption<IrWork> _obsResult = MapModule.TryFind<string, IrWork>(_obsv, origWorksById);
                                    if (_obsResult != null)
                                        obsOpt = _obsResult;
                                    else
                                        obsOpt = ListModule.TryFind<IrWork>(new CodegenEngine.MatchesQualifiedId(_obsv), ir.Works);
                                }
                                else
                                    obsOpt = null;
                                FSharpOption<IrWork> _obsOpt = obsOpt;
                                IrWork obs;
                                if (_obsOpt != null)
                                    obs = _obsOpt.Value;
                                else
                                    obs = b;
                                // Recursing folds the callee's own chain. Adding c's id to seenW
                                // makes any later call back into c fail at the cycle check.
                                FSharpOption<FSharpList<Tuple<IrWork, TokenAssignOp>>> _subChainResult = ResolveWorkTokenOps(ir, origWorksById, parseExprRefs, refAllowedInCut, SetModule.Add<string>((c).Id, seenW), b, obs);
                                if (_subChainResult == null)
                                {
                                    forchainFlag = false;
                                    continue;
                                }
                                FSharpOption<FSharpList<Tuple<IrWork, TokenAssignOp>>> _subChainOpt = _subChainResult;
                                FSharpList<Tuple<IrWork, TokenAssignOp>> subChain = _subChainOpt.Value;
                                for (var _schainIter = subChain; _schainIter is not null && !_schainIter.IsEmpty; _schainIter = _schainIter.TailOrNull)
                                {
                                    Tuple<IrWork, TokenAssignOp> _arg2_ = _schainIter.HeadOrDefault;
                                    IrWork cw = _arg2_.Item1;
                                    TokenAssignOp op = _arg2_.Item2;
                                    // A call whose PredecessorCallIndices is empty may not write a
                                    // field that an earlier call of c already wrote. For example,
                                    // if two such calls both write field X, the second one finds X
                                    // in dstFrag and fails the fold.
                                    if (cs.PredecessorCallIndices.IsEmpty && dstFrag.Contains((op).Field))
                                    {
                                        forchainFlag = false;
                                    }
                                    // The field and op are still recorded after a failure, but the
                                    // buffer is then dropped at the commit check below.
                                    dstFrag = dstFrag.Add((op).Field);
                                    acId_chainAccList.Add(new Tuple<IrWork, TokenAssignOp>(cw, op));
                                }
                            }
                            // Buffered callee ops are committed before c's own ops, which sets the
                            // order inside each work.
                            if (forchainFlag)
                            {
                                foreach (Tuple<IrWork, TokenAssignOp> acItem in acId_chainAccList)
                                {
                                    chainAccList.Add(acItem);
                                }
                                for (var _opIter = (c).TokenOps; _opIter is not null && !_opIter.IsEmpty; _opIter = _opIter.TailOrNull)
                                {
                                    TokenAssignOp op = _opIter.HeadOrDefault;
                                    if (forchainFlag)
                                    {
                                        // An own op is kept only if refAllowedInCut allows every
                                        // reference parsed from its expression for c's system.
                                        // ForAll is true for an expression with no references.
                                        FSharpList<string> refList1 = parseExprRefs.Invoke(op.ExprText);
                                        bool refAllowed = ListModule.ForAll<string>(refAllowedInCut.Invoke((c).SystemName), refList1);
                                        if (refAllowed)
                                        {
                                            chainAccList.Add(new Tuple<IrWork, TokenAssignOp>(c, op));
                                        }
                                        else
                                        {
                                            forchainFlag = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Returns Some with the ops in the order they were accumulated, or None if any
                    // check failed.
                    if (forchainFlag)
                    {
                        return FSharpOption<FSharpList<Tuple<IrWork, TokenAssignOp>>>.Some(SeqModule.ToList<Tuple<IrWork, TokenAssignOp>>(chainAccList));
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Adds ilk to scopedAcc unless an entry with the same expression already exists under the
        /// same SystemFlowLabel of sw. seenScoped maps each (label, Expr) pair to its slot in
        /// scopedAcc. On a repeat, the first entry keeps its work and expressions and takes ilk's
        /// reason only if it had none. For example, adding (L, "a") with no reason and then (L,
        /// "a") with reason R leaves one entry that carries R.
        /// </summary>
        internal static void AddScopedInterlock(List<Tuple<IrWork, IrInterlockSpec>> scopedAcc, Dictionary<Tuple<string, string>, int> seenScoped, IrWork sw, IrInterlockSpec ilk)
        {
            string srcKey = CodegenEngine.SystemFlowLabel(sw);
            string ikey = (ilk).Expr;
            Tuple<string, string> comparerKey = new Tuple<string, string>(srcKey, ikey);
            int idx = 0;
            if (seenScoped.TryGetValue(comparerKey, out idx))
            {
                Tuple<IrWork, IrInterlockSpec> _scopedEntryMatch = scopedAcc[idx];
                IrWork matchWork = _scopedEntryMatch.Item1;
                IrInterlockSpec matchIlk = _scopedEntryMatch.Item2;
                if ((matchIlk).ReasonOpt == null && (ilk).ReasonOpt != null)
                {
                    // The entry is replaced with a new spec rather than changed in place. The
                    // stored index still points at the same slot, so later lookups stay valid.
                    scopedAcc[idx] = new Tuple<IrWork, IrInterlockSpec>(matchWork, new IrInterlockSpec((matchIlk).Expr, (matchIlk).SourceExpr, (ilk).ReasonOpt));
                }
            }
            else
            {
                // The recorded index is the slot that the Add below is about to fill.
                int newIdx = scopedAcc.Count;
                seenScoped[comparerKey] = newIdx;
                scopedAcc.Add(new Tuple<IrWork, IrInterlockSpec>(sw, ilk));
            }
        }

        /// <summary>
        /// Uses the same first-wins, reason-upgrading dedupe as AddScopedInterlock, but keyed on
        /// the expression text alone across all works. seenExpr holds each expression's index in
        /// collected and compares keys ordinally.
        /// </summary>
        internal static void AddUniqueInterlock(List<IrInterlockSpec> collected, Dictionary<string, int> seenExpr, IrInterlockSpec ilk)
        {
            int idx2 = 0;
            if (seenExpr.TryGetValue((ilk).Expr, out idx2))
            {
                if ((collected[idx2]).ReasonOpt == null && (ilk).ReasonOpt != null)
                {
                    int n = idx2;
                    IrInterlockSpec updated = collected[idx2];
                    collected[n] = new IrInterlockSpec((updated).Expr, (updated).SourceExpr, (ilk).ReasonOpt);
                }
            }
            else
            {
                seenExpr[(ilk).Expr] = collected.Count;
                collected.Add(ilk);
            }
        }

        /// <summary>
        /// Gathers interlocks from work wid and, recursively, from the works it calls and the works
        /// it leads to by non-reset edges within its own system instance and flow. wid is marked in
        /// visitedEncap before the encapsulation test, so each id is considered once per traversal
        /// whether or not it qualifies, and cycles end there. Works that fail IsEncapsulatedWork or
        /// are missing from origWorksById add nothing and are not expanded.
        /// </summary>
        internal static void CollectReachableInterlocks(ControlProjectIr ir, FSharpFunc<string, RelativeSystemRole> roleOf, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> keptSystemSet, List<Tuple<IrWork, IrInterlockSpec>> scopedAcc, Dictionary<Tuple<string, string>, int> seenScoped, List<IrInterlockSpec> collected, Dictionary<string, int> seenExpr, HashSet<string> visitedEncap, string wid)
        {
            if (visitedEncap.Add(wid) && IsEncapsulatedWork(roleOf, origWorksById, keptSystemSet, wid))
            {
                FSharpOption<IrWork> _ws = MapModule.TryFind<string, IrWork>(wid, origWorksById);
                if (_ws != null)
                {
                    FSharpOption<IrWork> _wsOpt = _ws;
                    IrWork w = _wsOpt.Value;
                    for (var _ggIter = (w).Interlocks; _ggIter is not null && !_ggIter.IsEmpty; _ggIter = _ggIter.TailOrNull)
                    {
                        IrInterlockSpec ilk = _ggIter.HeadOrDefault;
                        // Each interlock goes into both accumulators, and the scoped entry is
                        // attributed to w.
                        CodegenEngine.AddScopedInterlock(scopedAcc, seenScoped, w, ilk);
                        CodegenEngine.AddUniqueInterlock(collected, seenExpr, ilk);
                    }
                    for (var _cbIter = (w).CallBindings; _cbIter is not null && !_cbIter.IsEmpty; _cbIter = _cbIter.TailOrNull)
                    {
                        IrCallSpec cb = _cbIter.HeadOrDefault;
                        for (var _ciIter = (cb).Interlocks; _ciIter is not null && !_ciIter.IsEmpty; _ciIter = _ciIter.TailOrNull)
                        {
                            IrInterlockSpec ilk = _ciIter.HeadOrDefault;
                            CodegenEngine.AddScopedInterlock(scopedAcc, seenScoped, w, ilk);
                            CodegenEngine.AddUniqueInterlock(collected, seenExpr, ilk);
                        }
                        // Every call target is followed here regardless of system role. The
                        // encapsulation test at the next level decides whether the target
                        // contributes.
                        CodegenEngine.CollectReachableInterlocks(ir, roleOf, origWorksById, keptSystemSet, scopedAcc, seenScoped, collected, seenExpr, visitedEncap, cb.TargetWorkId);
                    }
                    for (var _edgeIter = (ir).Edges; _edgeIter is not null && !_edgeIter.IsEmpty; _edgeIter = _edgeIter.TailOrNull)
                    {
                        IrEdgeGroup e = _edgeIter.HeadOrDefault;
                        // Only edge groups that are neither reset nor explicit-reset are followed,
                        // and only those whose Sources contain an endpoint that
                        // EndpointRefMatcher2 accepts for wid.
                        if ((((!e.IsReset) && (!e.IsExplicitReset)) && ListModule.Exists<EndpointItem>(new CodegenEngine.EndpointRefMatcher2(wid), (e).Sources)))
                        {
                            for (var _tgtIter = (e).Targets; _tgtIter is not null && !_tgtIter.IsEmpty; _tgtIter = _tgtIter.TailOrNull)
                            {
                                EndpointItem t = _tgtIter.HeadOrDefault;
                                // Targets with the exit role are not followed.
                                if (!(t).Role.Equals((EndpointRole.ExitRole), LanguagePrimitives.GenericEqualityComparer))
                                {
                                    FSharpOption<IrWork> _ri = MapModule.TryFind<string, IrWork>((t).Ref, origWorksById);
                                    if (_ri != null)
                                    {
                                        FSharpOption<IrWork> _riOpt = _ri;
                                        IrWork ri = _riOpt.Value;
                                        // Successors in a different system instance or flow are
                                        // not followed.
                                        if ((string.Equals((ri).SystemInstanceId, w.SystemInstanceId) && string.Equals((ri).FlowName, w.FlowName)))
                                        {
                                            CodegenEngine.CollectReachableInterlocks(ir, roleOf, origWorksById, keptSystemSet, scopedAcc, seenScoped, collected, seenExpr, visitedEncap, ri.Id);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the interlocks that apply when origEntry through origObs is treated as one unit.
        /// The first result is the scoped list of (work, interlock) pairs, unique per system/flow
        /// label and expression. The second is the flat list, unique per expression. Both lists are
        /// in first-seen order. The accumulators are created here and threaded through every
        /// helper, so deduplication spans all sources scanned below.
        /// </summary>
        internal static Tuple<FSharpList<Tuple<IrWork, IrInterlockSpec>>, FSharpList<IrInterlockSpec>> BuildInterlockSets(ControlProjectIr ir, FSharpFunc<string, RelativeSystemRole> roleOf, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> keptSystemSet, FSharpSet<string> pWorkIdSet, IrWork origEntry, IrWork origObs)
        {
            List<Tuple<IrWork, IrInterlockSpec>> scopedAcc = new List<Tuple<IrWork, IrInterlockSpec>>();
            Dictionary<Tuple<string, string>, int> seenScoped = new Dictionary<Tuple<string, string>, int>();
            List<IrInterlockSpec> collected = new List<IrInterlockSpec>();
            Dictionary<string, int> seenExpr = new Dictionary<string, int>(StringComparer.Ordinal);
            HashSet<string> visitedEncap = new HashSet<string>(StringComparer.Ordinal);
            // When the entry is also the observed work, only the entry and its calls contribute.
            // Otherwise every work returned by rangePathWorks contributes as well.
            if (string.Equals((origObs).Id, (origEntry).Id))
            {
                // effectiveWorkInterlocks pairs each interlock with the work it belongs to, and
                // that work becomes the scoped attribution.
                for (var _gIter = IrSafetyInterlock.effectiveWorkInterlocks(ir, origEntry); _gIter is not null && !_gIter.IsEmpty; _gIter = _gIter.TailOrNull)
                {
                    Tuple<IrWork, IrInterlockSpec> _arg1_ = _gIter.HeadOrDefault;
                    IrWork pw = _arg1_.Item1;
                    IrInterlockSpec ilk = _arg1_.Item2;
                    CodegenEngine.AddScopedInterlock(scopedAcc, seenScoped, pw, ilk);
                    CodegenEngine.AddUniqueInterlock(collected, seenExpr, ilk);
                }
                for (var _cbIter = (origEntry).CallBindings; _cbIter is not null && !_cbIter.IsEmpty; _cbIter = _cbIter.TailOrNull)
                {
                    IrCallSpec cb = _cbIter.HeadOrDefault;
                    // Only calls into systems that are outside keptSystemSet and accepted by
                    // IsBlockingRole have their interlocks pulled in. Those interlocks are
                    // attributed to the calling work, together with whatever the called work
                    // reaches.
                    if (!SetModule.Contains<string>((cb).TargetSystemName, keptSystemSet) && IsBlockingRole(roleOf, (cb).TargetSystemName))
                    {
                        for (var _ciIter = (cb).Interlocks; _ciIter is not null && !_ciIter.IsEmpty; _ciIter = _ciIter.TailOrNull)
                        {
                            IrInterlockSpec ilk = _ciIter.HeadOrDefault;
                            CodegenEngine.AddScopedInterlock(scopedAcc, seenScoped, origEntry, ilk);
                            CodegenEngine.AddUniqueInterlock(collected, seenExpr, ilk);
                        }
                        CodegenEngine.CollectReachableInterlocks(ir, roleOf, origWorksById, keptSystemSet, scopedAcc, seenScoped, collected, seenExpr, visitedEncap, (cb).TargetWorkId);
                    }
                }
            }
            else
            {
                for (var _gIter = IrSafetyInterlock.effectiveWorkInterlocks(ir, origEntry); _gIter is not null && !_gIter.IsEmpty; _gIter = _gIter.TailOrNull)
                {
                    Tuple<IrWork, IrInterlockSpec> _arg2_ = _gIter.HeadOrDefault;
                    IrWork pw = _arg2_.Item1;
                    IrInterlockSpec ilk = _arg2_.Item2;
                    CodegenEngine.AddScopedInterlock(scopedAcc, seenScoped, pw, ilk);
                    CodegenEngine.AddUniqueInterlock(collected, seenExpr, ilk);
                }
                // Each work on the range path adds its own Interlocks list and the interlocks of
                // its qualifying calls.
                FSharpList<IrWork> pathsL = rangePathWorks(ir, pWorkIdSet, origEntry, origObs);
                for (var _pathsIter = pathsL; _pathsIter is not null && !_pathsIter.IsEmpty; _pathsIter = _pathsIter.TailOrNull)
                {
                    IrWork pw = _pathsIter.HeadOrDefault;
                    for (var _ggIter2 = (pw).Interlocks; _ggIter2 is not null && !_ggIter2.IsEmpty; _ggIter2 = _ggIter2.TailOrNull)
                    {
                        IrInterlockSpec ilk = _ggIter2.HeadOrDefault;
                        CodegenEngine.AddScopedInterlock(scopedAcc, seenScoped, pw, ilk);
                        CodegenEngine.AddUniqueInterlock(collected, seenExpr, ilk);
                    }
                    for (var _cbIter2 = (pw).CallBindings; _cbIter2 is not null && !_cbIter2.IsEmpty; _cbIter2 = _cbIter2.TailOrNull)
                    {
                        IrCallSpec cb = _cbIter2.HeadOrDefault;
                        if (!SetModule.Contains<string>((cb).TargetSystemName, keptSystemSet) && IsBlockingRole(roleOf, (cb).TargetSystemName))
                        {
                            for (var _ciIter2 = (cb).Interlocks; _ciIter2 is not null && !_ciIter2.IsEmpty; _ciIter2 = _ciIter2.TailOrNull)
                            {
                                IrInterlockSpec ilk = _ciIter2.HeadOrDefault;
                                CodegenEngine.AddScopedInterlock(scopedAcc, seenScoped, pw, ilk);
                                CodegenEngine.AddUniqueInterlock(collected, seenExpr, ilk);
                            }
                            CodegenEngine.CollectReachableInterlocks(ir, roleOf, origWorksById, keptSystemSet, scopedAcc, seenScoped, collected, seenExpr, visitedEncap, (cb).TargetWorkId);
                        }
                    }
                }
            }
            // Both accumulators are turned into F# lists that keep insertion order.
            Tuple<FSharpList<Tuple<IrWork, IrInterlockSpec>>, FSharpList<IrInterlockSpec>> result = Tuple.Create<FSharpList<Tuple<IrWork, IrInterlockSpec>>, FSharpList<IrInterlockSpec>>(SeqModule.ToList<Tuple<IrWork, IrInterlockSpec>>(scopedAcc), SeqModule.ToList<IrInterlockSpec>(collected));
            return result;
        }

        /// <summary>
        /// Scans xs1 in order with an ordinal string comparison and returns true at the first
        /// element equal to wid. It returns false for an empty list.
        /// </summary>
        internal static bool ListContainsWorkId<a>(string wid, a e, FSharpList<string> xs1)
        {
            FSharpList<string> xs1_mut = xs1;
            while (xs1_mut is not null && !xs1_mut.IsEmpty)
            {
                string x = xs1_mut.HeadOrDefault;
                if (string.Equals(wid, x))
                {
                    return true;
                }
                xs1_mut = xs1_mut.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Returns true when any entry of ir.Mutexes matches MutexPartnerInSet for wid and
        /// pWorkIdSet. ir.ZoneMutexes are checked with ZoneMutexMemberInSet only when no plain
        /// mutex matches.
        /// </summary>
        internal static bool HasMutexForWork(ControlProjectIr ir, FSharpSet<string> pWorkIdSet, string wid)
        {
            bool _cond = ListModule.Exists<IrMutex>(new CodegenEngine.MutexPartnerInSet(pWorkIdSet, wid), (ir).Mutexes);
            if (!_cond)
            {
                return ListModule.Exists<IrZoneMutex>(new CodegenEngine.ZoneMutexMemberInSet(pWorkIdSet, wid), (ir).ZoneMutexes);
            }
            else
            {
                return _cond;
            }
        }

        /// <summary>
        /// Returns the edge groups of ir that EdgeFromWorkToSet keeps for wid and pWorkIdSet, in
        /// their original order.
        /// </summary>
        internal static FSharpList<IrEdgeGroup> GetWorkEdgeGroups(ControlProjectIr ir, FSharpSet<string> pWorkIdSet, string wid)
        {
            return ListModule.Filter<IrEdgeGroup>(new CodegenEngine.EdgeFromWorkToSet(pWorkIdSet, wid), (ir).Edges);
        }

        /// <summary>
        /// Same filter as GetWorkEdgeGroups, but using EdgeSourceWorkMatcher.
        /// </summary>
        internal static FSharpList<IrEdgeGroup> GetWorkSourceEdgeGroups(ControlProjectIr ir, FSharpSet<string> pWorkIdSet, string wid)
        {
            return ListModule.Filter<IrEdgeGroup>(new CodegenEngine.EdgeSourceWorkMatcher(pWorkIdSet, wid), (ir).Edges);
        }

        /// <summary>
        /// Returns true if any edge group satisfies EdgeBetweenWorksMatcher for srcWid and tgtWid.
        /// </summary>
        internal static bool HasEdgeBetweenWorks(ControlProjectIr ir, string srcWid, string tgtWid)
        {
            return ListModule.Exists<IrEdgeGroup>(new CodegenEngine.EdgeBetweenWorksMatcher(srcWid, tgtWid), (ir).Edges);
        }

        /// <summary>
        /// Returns true only when all of these hold for tw: it is not the owner and not API-bound;
        /// CountBlockingLinks, called with tw as both arguments, is zero or less; it does not
        /// forbid zero-scan instant completion; it has no sensor input of its own; it has no When,
        /// SkipWhen or While expression; it has no mutex; GetWorkEdgeGroups yields nothing for it;
        /// and an edge links it to the owner. Because the &amp;&amp; chain short-circuits, the
        /// owner edge lookup runs last and only when every other test passes.
        /// </summary>
        internal static bool IsIsolatedTargetWork(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> pWorkIdSet, FSharpSet<string> apiBoundWorkIds, string ownerWid, IrWork tw)
        {
            bool result = ((((!string.Equals((tw).Id, ownerWid)) && (!SetModule.Contains<string>((tw).Id, apiBoundWorkIds))) && ((CountBlockingLinks(ir, origWorksById, tw, tw) <= 0) && (!ClosedInitialGuard.workForbidsZeroScanInstantCompleteWithIr(ir, tw)))) && ((!ClosedInitialGuard.workHasOwnSensorInput(tw)) && ((tw).WhenExpr == null) && ((tw).SkipWhenExpr == null) && ((tw).WhileExpr == null) && (!HasMutexForWork(ir, pWorkIdSet, (tw).Id)) && (ListModule.IsEmpty<IrEdgeGroup>(GetWorkEdgeGroups(ir, pWorkIdSet, (tw).Id))))) && HasEdgeBetweenWorks(ir, ownerWid, (tw).Id);
            return result;
        }

        /// <summary>
        /// Returns true when the entry has no mutex, yields no groups from GetWorkSourceEdgeGroups,
        /// yields at least one group from GetWorkEdgeGroups, and every one of those groups passes
        /// EntryEdgeReachabilityMatcher.
        /// </summary>
        internal static bool CanInlineEntryWork(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> pWorkIdSet, FSharpSet<string> apiBoundWorkIds, IrWork origEntry)
        {
            FSharpList<IrEdgeGroup> inbound = GetWorkEdgeGroups(ir, pWorkIdSet, (origEntry).Id);
            // The non-empty test is required because ForAll over an empty list is true. Without
            // it, a work with no such edge groups would pass.
            bool result = (!HasMutexForWork(ir, pWorkIdSet, (origEntry).Id)) && ListModule.IsEmpty<IrEdgeGroup>(GetWorkSourceEdgeGroups(ir, pWorkIdSet, (origEntry).Id)) && (!ListModule.IsEmpty<IrEdgeGroup>(inbound)) && ListModule.ForAll<IrEdgeGroup>(new CodegenEngine.EntryEdgeReachabilityMatcher(ir, origWorksById, pWorkIdSet, apiBoundWorkIds, origEntry), inbound);
            return result;
        }

        /// <summary>
        /// Performs the same ordered, ordinal search for wid in xs1 as ListContainsWorkId, and
        /// returns false on an empty list.
        /// </summary>
        internal static bool ListContainsWorkIdAlt<a>(string wid, a e, FSharpList<string> xs1)
        {
            FSharpList<string> xs1_mut = xs1;
            while (xs1_mut is not null && !xs1_mut.IsEmpty)
            {
                string x = xs1_mut.HeadOrDefault;
                if (string.Equals(wid, x))
                {
                    return true;
                }
                xs1_mut = xs1_mut.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Works like HasMutexForWork, but both matchers also take rangeSet. Zone mutexes are
        /// checked only when no plain mutex matches.
        /// </summary>
        internal static bool HasMutexInRange(ControlProjectIr ir, FSharpSet<string> pWorkIdSet, FSharpSet<string> rangeSet, string wid)
        {
            bool _cond = ListModule.Exists<IrMutex>(new CodegenEngine.MutexInRangeMatcher(pWorkIdSet, rangeSet, wid), (ir).Mutexes);
            if (!_cond)
            {
                return ListModule.Exists<IrZoneMutex>(new CodegenEngine.ZoneMutexInRangeMatcher(pWorkIdSet, rangeSet, wid), (ir).ZoneMutexes);
            }
            else
            {
                return _cond;
            }
        }
    }
}
