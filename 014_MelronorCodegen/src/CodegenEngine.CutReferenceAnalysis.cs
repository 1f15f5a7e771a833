/*
 * Supports cutting a control project IR down to the systems in a kept-system set.
 * parseGuardExprRefs turns guard text into reference strings. Those references feed two paths: the
 * cut check in exprAllowedInCutWith, and work resolution in AddReferencedWorkIds, where
 * splitGuardRefSegments and resolveWorkRefInIr map each reference to a work.
 * collectInterlockReferencedWorkIds gathers such work ids across interlocks, and
 * classifySubordinateAsLeaf combines them with call and flag tests; the calls it returns are what
 * stubTargetsForSubordinate turns into indexed stub entries. CollectPathWorks and rangePathWorks
 * find works between an entry and an observe by graph search, and no method keeps state beyond
 * local collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

    public static partial class CodegenEngine
    {
    /// <summary>
    /// Collects the reference texts in a guard expression using the first parser that succeeds.
    /// With isV1 it tries the v1 parse, then the non-v1 parse; otherwise it tries the non-v1 parse,
    /// then parseExecution, then the v1 parse. If no parser accepts the text the list is empty, so
    /// callers see no references rather than an error.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts([1, 1])]
internal static global::Microsoft.FSharp.Collections.FSharpList<string> parseGuardExprRefs(bool isV1, string exprText)
    {
        var links = new global::System.Collections.Generic.List<string>();

        var v1Result = global::Melronor.Core.GuardExpressions.parse(isV1, exprText);
        switch (v1Result)
        {
            // Only the expression of a successful result is walked; a failed result falls through
            // to the next parser in the order.
            case { IsOk: true } ok:
                CollectGuardReferences(links, ok.ResultValue.Expression);
                break;
            default:
                switch (isV1 ? global::Melronor.Core.GuardExpressions.parse(!isV1, exprText) : global::Melronor.Core.GuardExpressions.parseExecution(exprText))
                {
                    case { IsOk: true } altOk:
                        CollectGuardReferences(links, altOk.ResultValue.Expression);
                        break;
                    default:
                        if (!isV1)
                        {
                            switch (global::Melronor.Core.GuardExpressions.parse(!isV1, exprText))
                            {
                                case { IsOk: true } dualOk:
                                    CollectGuardReferences(links, dualOk.ResultValue.Expression);
                                    break;
                            }
                        }
                        break;
                }
                break;
        }

        // The conversion keeps the order in which CollectGuardReferences added entries and removes
        // no duplicates.
        return global::Microsoft.FSharp.Collections.SeqModule.ToList(links);
    }


    /// <summary>
    /// Decides whether one guard reference may stay when the project is cut to keptSystemSet. token
    /// references always pass. A reference matching a scoped variable in sysScope passes only if
    /// that variable's system is kept. Otherwise, for a matching scoped observe that aliases a
    /// work, the aliased system must have role ActiveTarget or DisconnectedExternal in the cut; for
    /// an observe without an alias, the observe's own system must be kept. A reference matching
    /// neither a variable nor an observe is rejected.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts([1, 1, 1, 1])]
internal static bool refAllowedInCutWith(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpSet<string> keptSystemSet, string sysScope, string refTxt)
    {
        var normalized = TypedPlcIr.NormalizeReference(refTxt);
        if (normalized.StartsWith("token.", global::System.StringComparison.Ordinal))
        {
            return true;
        }

        // Variables are searched before observes, so a name matching both is judged by the
        // variable alone.
        switch (global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Ir.IrScopedVariable>(new ScopedVariableMatcher(sysScope, normalized), ir.Variables))
        {
            // An F# None option is null at runtime, hence the null guard on each option pattern.
            case FSharpOption<global::Melronor.Ir.IrScopedVariable> scopedVariable when scopedVariable != null:
                {
                    var scopedV = scopedVariable.Value;
                    return global::Microsoft.FSharp.Collections.SetModule.Contains(scopedV.SystemName, keptSystemSet);
                }
            default:
                switch (global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Ir.IrScopedObserve>(new ScopedObserveMatcher(ir, sysScope, normalized), ir.Observes))
                {
                    case FSharpOption<global::Melronor.Ir.IrScopedObserve> scopedObserve when scopedObserve != null:
                        {
                            var scopedO = scopedObserve.Value;
                            switch (global::Melronor.Ir.ClosedInitialGuard.aliasTarget(ir, scopedO))
                            {
                                case FSharpOption<global::Melronor.Ir.IrWork> aliasTargetOption when aliasTargetOption != null:
                                    {
                                        var aliasedW = aliasTargetOption.Value;
                                        var role = roleInCutOf(ir, aliasedW.SystemName);
                                        if (role.Equals(global::Melronor.Ir.RelativeSystemRole.ActiveTarget, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                                        {
                                            return true;
                                        }
                                        else if (role.Equals(global::Melronor.Ir.RelativeSystemRole.DisconnectedExternal, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                                        {
                                            return true;
                                        }
                                        // Any other role leaves the switch and reaches the final
                                        // return false, even when the aliased work's system is in
                                        // keptSystemSet.
                                        break;
                                    }
                                default:
                                    return global::Microsoft.FSharp.Collections.SetModule.Contains(scopedO.SystemName, keptSystemSet);
                            }
                            break;
                        }
                }
                break;
        }

        return false;
    }


    /// <summary>
    /// An absent expression always passes. Otherwise every reference extracted from the text must
    /// pass CutReferenceFilter. Because ForAll over an empty list is true, text that yields no
    /// references also passes, including text that no parser accepts.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts([1, 1, 1, 1])]
internal static bool exprAllowedInCutWith(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpSet<string> keptSystemSet, string sysScope, FSharpOption<string> exprOpt)
    {
        if (exprOpt == null)
        {
            return true;
        }

        var exprTxt = exprOpt.Value;
        // Only the exact string ds2/v1 selects the v1 parse order; any other value, including
        // null, uses the non-v1 order.
        bool isV1 = string.Equals(ir.LanguageVersion, "ds2/v1");
        return global::Microsoft.FSharp.Collections.ListModule.ForAll(new CutReferenceFilter(ir, keptSystemSet, sysScope), parseGuardExprRefs(isV1, exprTxt));
    }


    /// <summary>
    /// Finds the works of pWorkIdSet lying between origEntry and origObs, using two breadth-first
    /// searches over the edges kept by ActiveEdgeFromSetTest. The result is the works reached both
    /// forward from the entry and backward from the observe. For example, with edges A→B, B→C and
    /// C→D, entry A and observe C, forward reach is A, B, C, and D is never reached because C is
    /// not expanded. Backward reach is C, B, A, so the result is A, B, C.
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> CollectPathWorks(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpSet<string> pWorkIdSet, global::Melronor.Ir.IrWork origEntry, global::Melronor.Ir.IrWork origObs, Microsoft.FSharp.Core.Unit unitVar)
    {
        // The filtered edge list is computed once, and the whole of it is scanned again for every
        // dequeued node.
        var safeEdges = global::Microsoft.FSharp.Collections.ListModule.Filter(new ActiveEdgeFromSetTest(pWorkIdSet), ir.Edges);

        var forwardReach = new System.Collections.Generic.HashSet<string>(global::System.StringComparer.Ordinal);
        var forwardQueue = new System.Collections.Generic.Queue<string>();
        // The entry id is seeded without a pWorkIdSet check; only the nodes reached from it must
        // belong to the set.
        if (forwardReach.Add(origEntry.Id))
        {
            forwardQueue.Enqueue(origEntry.Id);
        }

        while (forwardQueue.Count > 0)
        {
            var currentNodeId = forwardQueue.Dequeue();
            // The observe is a stop point: it is recorded as reached, but its outgoing edges are
            // not followed, so the search cannot run past it.
            if (string.Equals(currentNodeId, origObs.Id))
            {
                continue;
            }

            var matchFwd = safeEdges;
            // An F# list is non-empty exactly when TailOrNull is non-null, and these loops walk it
            // one cell at a time.
            while (matchFwd.TailOrNull != null)
            {
                var edge = matchFwd.HeadOrDefault;
                if (global::Microsoft.FSharp.Collections.ListModule.Exists(new EndpointSourceRefMatcher(currentNodeId), edge.Sources))
                {
                    var matchTgt = edge.Targets;
                    while (matchTgt.TailOrNull != null)
                    {
                        var target = matchTgt.HeadOrDefault;
                        // Exit-role targets are not followed. forwardReach.Add returns false for
                        // an id already visited, which keeps cycles from being queued again.
                        if (!target.Role.Equals(global::Melronor.Core.EndpointRole.ExitRole, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)
                            && global::Microsoft.FSharp.Collections.SetModule.Contains(target.Ref, pWorkIdSet)
                            && forwardReach.Add(target.Ref))
                        {
                            forwardQueue.Enqueue(target.Ref);
                        }

                        matchTgt = matchTgt.TailOrNull;
                    }
                }

                matchFwd = matchFwd.TailOrNull;
            }
        }

        var backwardReach = new System.Collections.Generic.HashSet<string>(global::System.StringComparer.Ordinal);
        var backwardQueue = new System.Collections.Generic.Queue<string>();
        if (backwardReach.Add(origObs.Id))
        {
            backwardQueue.Enqueue(origObs.Id);
        }

        while (backwardQueue.Count > 0)
        {
            var currentNodeId = backwardQueue.Dequeue();
            // Mirrors the forward stop: the entry is not expanded backward, so predecessors of the
            // entry are never reached.
            if (string.Equals(currentNodeId, origEntry.Id))
            {
                continue;
            }

            var matchBwd = safeEdges;
            while (matchBwd.TailOrNull != null)
            {
                var edge = matchBwd.HeadOrDefault;
                if (global::Microsoft.FSharp.Collections.ListModule.Exists(new EndpointTargetRefMatcher(currentNodeId), edge.Targets))
                {
                    var matchSrc = edge.Sources;
                    while (matchSrc.TailOrNull != null)
                    {
                        var sourceItem = matchSrc.HeadOrDefault;
                        // Unlike the forward pass, source endpoints are not filtered by role; only
                        // set membership and first visit decide.
                        if (global::Microsoft.FSharp.Collections.SetModule.Contains(sourceItem.Ref, pWorkIdSet)
                            && backwardReach.Add(sourceItem.Ref))
                        {
                            backwardQueue.Enqueue(sourceItem.Ref);
                        }

                        matchSrc = matchSrc.TailOrNull;
                    }
                }

                matchBwd = matchBwd.TailOrNull;
            }
        }

        // Both filters run over ir.Works, so the returned works follow ir.Works order rather than
        // search order.
        var computedStrictPath = global::Microsoft.FSharp.Collections.ListModule.Filter(new VisitedBothWaysMatcher(pWorkIdSet, forwardReach, backwardReach), ir.Works);
        // When the strict filter yields nothing, the second filter over forwardReach alone
        // supplies the result.
        return (computedStrictPath.TailOrNull != null)
            ? computedStrictPath
            : global::Microsoft.FSharp.Collections.ListModule.Filter(new ForwardVisitedMatcher(pWorkIdSet, forwardReach), ir.Works);
    }


    [global::Microsoft.FSharp.Core.CompilationArgumentCounts([1, 1, 1, 1])]
internal static global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> rangePathWorks(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpSet<string> pWorkIdSet, global::Melronor.Ir.IrWork origEntry, global::Melronor.Ir.IrWork origObs)
    {
        // When entry and observe share an id, the result is just the entry work, without any edge
        // search or pWorkIdSet check.
        if (string.Equals(origObs.Id, origEntry.Id))
        {
            return global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork>.Cons(origEntry, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork>.Empty);
        }

        return CollectPathWorks(ir, pWorkIdSet, origEntry, origObs, null);
    }


    /// <summary>
    /// Splits a normalized reference into dot-separated segments, treating dots inside double
    /// quotes as part of a segment; quote characters are dropped and each segment is trimmed. A
    /// normalized text Sys."A.B".C gives Sys, A.B and C. Empty text gives an empty list. A trailing
    /// dot adds no empty last segment, but two dots in a row or a leading dot add an empty one.
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.FSharpList<string> splitGuardRefSegments(string rawRef)
    {
        var baseTxt = TypedPlcIr.NormalizeReference(rawRef);
        var resultSegs = new System.Collections.Generic.List<string>();
        var currentSb = new System.Text.StringBuilder();

        var inQuotes = false;
        int j = 0;
        // For empty text upper is -1, so the do-while body is guarded out and never runs.
        int upper = baseTxt.Length - 1;
        if (upper >= j)
        {
            do
            {
                var c = baseTxt[j];
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (c == '.' && !inQuotes)
                {
                    resultSegs.Add(currentSb.ToString().Trim());
                    currentSb.Clear();
                }
                else
                {
                    currentSb.Append(c);
                }

                j++;
            }
            while (j != upper + 1);
        }

        // The final segment is added only if it has characters, which is why a trailing dot adds
        // no empty segment.
        if (currentSb.Length > 0)
        {
            resultSegs.Add(currentSb.ToString().Trim());
        }

        return global::Microsoft.FSharp.Collections.SeqModule.ToList(resultSegs);
    }


    /// <summary>
    /// Either the instance id or the system name may match the segment; the instance id is checked
    /// first.
    /// </summary>
    internal static bool MatchesSystemSegment(global::Melronor.Ir.IrWork w, string sysSeg)
    {
        if (string.Equals(w.SystemInstanceId, sysSeg))
        {
            return true;
        }

        return string.Equals(w.SystemName, sysSeg);
    }


    /// <summary>
    /// resolveWorkRefInIr uses this so that a one-segment name belonging to an observe in scope
    /// resolves to no work.
    /// </summary>
    internal static bool HasScopedObserveNamed(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Ir.IrWork scopeWork, string name)
    {
        return global::Microsoft.FSharp.Collections.ListModule.Exists(new ObserveNameInScopeMatcher(scopeWork, name), ir.Observes);
    }


    /// <summary>
    /// The two-segment counterpart: a matching observe stops resolveWorkRefInIr from treating the
    /// system/observe pair as a work.
    /// </summary>
    internal static bool HasObserveForSegments(global::Melronor.Ir.ControlProjectIr ir, string sysSeg, string obsSeg)
    {
        return global::Microsoft.FSharp.Collections.ListModule.Exists(new ObserveSegmentMatcher(ir, sysSeg, obsSeg), ir.Observes);
    }


    /// <summary>
    /// Resolves a guard reference to a work by segment count, returning None when nothing fits.
    /// References qualified by variable, token or observe, and the literals true and false, never
    /// resolve. One segment is looked up in scopeWork's flow and then the root flow. Two segments
    /// are tried as a flow source and then through a scoped API. Three segments, or four that start
    /// with the project name, use positional matchers. Any other shape is compared as a normalized
    /// work id.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts([1, 1, 1])]
internal static FSharpOption<global::Melronor.Ir.IrWork> resolveWorkRefInIr(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Ir.IrWork scopeWork, string rawRef)
    {
        var segs = splitGuardRefSegments(rawRef);
        // No segments, as for empty text, leaves nothing to resolve.
        if (segs.TailOrNull == null)
        {
            return null;
        }

        var qual = segs.HeadOrDefault;
        // The qualifiers are checked on the first segment, but true and false are compared against
        // the whole raw text.
        if (string.Equals(qual, "variable") || string.Equals(qual, "token") || string.Equals(qual, "observe") || string.Equals(rawRef, "true") || string.Equals(rawRef, "false"))
        {
            return null;
        }

        var rest1 = segs.TailOrNull;
        if (rest1.TailOrNull == null)
        {
            var hop = qual;
            // An observe with this name in scope takes precedence, and the name then resolves to
            // no work.
            if (HasScopedObserveNamed(ir, scopeWork, hop))
            {
                return null;
            }

            // The scope's own flow is searched before RootFlowSourceMatcher; within each search,
            // the first match in ir.Works order wins.
            switch (global::Microsoft.FSharp.Collections.ListModule.TryFind(new SourceNameInFlowMatcher(scopeWork, hop), ir.Works))
            {
                case FSharpOption<global::Melronor.Ir.IrWork> fw when fw != null:
                    return fw;
                default:
                    return global::Microsoft.FSharp.Collections.ListModule.TryFind(new RootFlowSourceMatcher(scopeWork, hop), ir.Works);
            }
        }

        var rest2 = rest1.TailOrNull;
        if (rest2.TailOrNull == null)
        {
            // The first segment becomes h1 and the second h0; HasObserveForSegments receives them
            // as the system segment and then the observe segment.
            var h1 = qual;
            var h0 = rest1.HeadOrDefault;
            if (HasObserveForSegments(ir, h1, h0))
            {
                return null;
            }

            switch (global::Microsoft.FSharp.Collections.ListModule.TryFind(new FlowSourceMatcher(scopeWork, h0, h1), ir.Works))
            {
                case FSharpOption<global::Melronor.Ir.IrWork> fw when fw != null:
                    return fw;
                default:
                    // If no flow source matches, the pair is tried as an API declaration in
                    // ir.ScopedApis.
                    switch (global::Microsoft.FSharp.Collections.ListModule.TryFind(new ApiDeclMatcher(h0, h1), ir.ScopedApis))
                    {
                        // A type pattern does not match null, so a None result goes to the default
                        // branch.
                        case FSharpOption<global::System.Tuple<string, global::Melronor.Core.ApiDecl>> apiTuple:
                            {
                                var atp = apiTuple.Value;
                                var apiPath = atp.Item1;
                                var ad = atp.Item2;
                                // The key is the value of the first present option among
                                // StatusExprOpt, ShortcutRef and CommandRef; if none is present,
                                // WorkFlowMatcher receives the empty string.
                                var apiKeyRaw = (ad.StatusExprOpt ?? ad.ShortcutRef ?? ad.CommandRef)?.Value ?? "";
                                return global::Microsoft.FSharp.Collections.ListModule.TryFind(new WorkFlowMatcher(apiPath, apiKeyRaw), ir.Works);
                            }
                        default:
                            return null;
                    }
            }
        }

        var rest3 = rest2.TailOrNull;
        if (rest3.TailOrNull == null)
        {
            var hop2 = rest2.HeadOrDefault;
            var h1 = rest1.HeadOrDefault;
            var h0 = qual;
            // WorkSegmentFinder receives the third, first and second segments, in that order.
            return global::Microsoft.FSharp.Collections.ListModule.TryFind(new WorkSegmentFinder(hop2, h0, h1), ir.Works);
        }

        var rest4 = rest3.TailOrNull;
        // Four segments resolve positionally only when the first equals ir.ProjectName; that
        // segment is then dropped, and WorkSegmentMatcher gets the fourth, second and third. Four
        // segments with another first segment, and five or more, fall to the id comparison below.
        if (rest4.TailOrNull == null && string.Equals(qual, ir.ProjectName))
        {
            var hop3 = rest3.HeadOrDefault;
            var h2 = rest2.HeadOrDefault;
            var h1 = rest1.HeadOrDefault;
            return global::Microsoft.FSharp.Collections.ListModule.TryFind(new WorkSegmentMatcher(hop3, h1, h2), ir.Works);
        }

        // The last resort normalizes the whole reference and compares it against work ids.
        var cand = TypedPlcIr.NormalizeReference(rawRef);
        return global::Microsoft.FSharp.Collections.ListModule.TryFind(new NormalizedWorkIdMatcher(cand), ir.Works);
    }


    /// <summary>
    /// Adds to set the id of every work that a reference in the guard text exprText resolves to,
    /// resolving from scopeWork.
    /// </summary>
    internal static void AddReferencedWorkIds(global::Melronor.Ir.ControlProjectIr ir, bool isV1, System.Collections.Generic.HashSet<string> set, global::Melronor.Ir.IrWork scopeWork, string exprText)
    {
        // References that resolve to no work are skipped, and ids already in the set are ignored
        // by the HashSet.
        foreach (var rawRef in parseGuardExprRefs(isV1, exprText))
        {
            var resolved = resolveWorkRefInIr(ir, scopeWork, rawRef);
            if (resolved != null)
            {
                set.Add(resolved.Value.Id);
            }
        }
    }


    /// <summary>
    /// Gathers the ids of works referenced from interlock expressions of works in kept systems. For
    /// each such work it resolves the Expr and SourceExpr of its own interlocks and of its call
    /// bindings' interlocks, with that work as scope. For the pairs from effectiveWorkInterlocks it
    /// resolves from the paired work instead. The v1 parse order is used only for ds2/v1 projects,
    /// and the result fits the interlockReferencedWorkIds parameter of classifySubordinateAsLeaf.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts([1, 1])]
internal static global::Microsoft.FSharp.Collections.FSharpSet<string> collectInterlockReferencedWorkIds(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpSet<string> keptSystemSet)
    {
        bool isV1 = string.Equals(ir.LanguageVersion, "ds2/v1");
        var set = new System.Collections.Generic.HashSet<string>(global::System.StringComparer.Ordinal);

        var matchWorks = ir.Works;
        while (matchWorks.TailOrNull != null)
        {
            var work = matchWorks.HeadOrDefault;
            // Works outside keptSystemSet contribute no expressions, but references from kept
            // works may still resolve to works in other systems.
            if (global::Microsoft.FSharp.Collections.SetModule.Contains(work.SystemName, keptSystemSet))
            {
                var matchInts = work.Interlocks;
                while (matchInts.TailOrNull != null)
                {
                    var ilk = matchInts.HeadOrDefault;
                    AddReferencedWorkIds(ir, isV1, set, work, ilk.Expr);
                    AddReferencedWorkIds(ir, isV1, set, work, ilk.SourceExpr);
                    matchInts = matchInts.TailOrNull;
                }

                var matchIbs = work.CallBindings;
                while (matchIbs.TailOrNull != null)
                {
                    var binding = matchIbs.HeadOrDefault;
                    var innerInts = binding.Interlocks;
                    while (innerInts.TailOrNull != null)
                    {
                        var ilk = innerInts.HeadOrDefault;
                        AddReferencedWorkIds(ir, isV1, set, work, ilk.Expr);
                        AddReferencedWorkIds(ir, isV1, set, work, ilk.SourceExpr);
                        innerInts = innerInts.TailOrNull;
                    }

                    matchIbs = matchIbs.TailOrNull;
                }

                var matchEffInts = global::Melronor.Ir.IrSafetyInterlock.effectiveWorkInterlocks(ir, work);
                while (matchEffInts.TailOrNull != null)
                {
                    var pair = matchEffInts.HeadOrDefault;
                    var idWork = pair.Item1;
                    var ilk = pair.Item2;
                    // Each effective interlock carries its own work, which becomes the resolution
                    // scope in place of the loop's work.
                    AddReferencedWorkIds(ir, isV1, set, idWork, ilk.Expr);
                    AddReferencedWorkIds(ir, isV1, set, idWork, ilk.SourceExpr);
                    matchEffInts = matchEffInts.TailOrNull;
                }
            }

            matchWorks = matchWorks.TailOrNull;
        }

        // Ids are collected in an ordinal HashSet and returned as an immutable F# set.
        return new global::Microsoft.FSharp.Collections.FSharpSet<string>(set);
    }


    /// <summary>
    /// Decides whether subordinate p is treated as a leaf, returning the flag together with the
    /// calls from activeWorks that bind to p. The flag is an OR of five alternatives, since
    /// &amp;&amp; binds tighter than ||. Because ForAll over an empty list is true, an empty pWorks
    /// makes allApiBoundaryFlows true and so makes p a leaf.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts([1, 1, 1, 1, 1, 1, 1])]
internal static global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrCallSpec>, bool> classifySubordinateAsLeaf(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpSet<string> keptSystemSet, global::Microsoft.FSharp.Collections.FSharpSet<string> interlockReferencedWorkIds, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> activeWorks, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> pWorks, global::Microsoft.FSharp.Collections.FSharpSet<string> pWorkIdSet, string p)
    {
        var allApiBoundaryFlows = global::Microsoft.FSharp.Collections.ListModule.ForAll<global::Melronor.Ir.IrWork>(ApiBoundaryFlowTest.SharedInstance, pWorks);
        var hasEdgeIntoP = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrEdgeGroup>(new EdgeEndpointInSetMatcher(pWorkIdSet), ir.Edges);
        var hasFlaggedWork = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrWork>(WorkExistsPredicates.SharedInstance, pWorks);
        var activeCallsToP = global::Microsoft.FSharp.Collections.ListModule.Collect<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec>(new CallBindingsFilter(p), activeWorks);
        var hasFlaggedCall = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrCallSpec>(CallPredicates.SharedInstance, activeCallsToP);
        var hasPathOrCallFlag = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrWork>(PathWorkPredicates.SharedInstance, pWorks)
            || global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrCallSpec>(CallFlagPredicates.SharedInstance, activeCallsToP);
        // The explicit non-empty test stops an empty call list from counting as all calls
        // matching.
        var allCallsMatch = activeCallsToP.TailOrNull != null
            && global::Microsoft.FSharp.Collections.ListModule.ForAll<global::Melronor.Ir.IrCallSpec>(CallAllPredicates.SharedInstance, activeCallsToP);
        var hasMatchingCall = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrCallSpec>(CallExistsPredicates.SharedInstance, activeCallsToP);
        var hasIoOrAddressedObserve = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrWork>(IoSpecsPresentTest.SharedInstance, pWorks)
            || global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrScopedObserve>(new AddressedObserveMatcher(p), ir.Observes);
        var hasWorkWithMatchingCall = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrWork>(WorkHasMatchingCall.Instance, pWorks);
        var allCallsTargetKept = global::Microsoft.FSharp.Collections.ListModule.ForAll<global::Melronor.Ir.IrWork>(new AllCallsTargetKeptSystems(keptSystemSet), pWorks);
        var hasInterlockRef = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrWork>(new InterlockWorkPredicate(interlockReferencedWorkIds), pWorks);
        // The && short-circuits, so calls are scanned for divergent paths only when hasFlaggedCall
        // holds.
        var spansDivergentPaths = hasFlaggedCall
            && global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrCallSpec>(new CallSpansDivergentPaths(ir, pWorks, pWorkIdSet), activeCallsToP);
        // callsSettled is false only when a flagged call and a matching call both exist and no
        // call spans divergent paths. For example, with hasFlaggedCall and hasMatchingCall true
        // and spansDivergentPaths false, the last two alternatives fail, and only the first three
        // can make p a leaf.
        var callsSettled = !(hasFlaggedCall && hasMatchingCall) || spansDivergentPaths;
        var flagIsLeaf = allApiBoundaryFlows
                      || !hasEdgeIntoP && !hasFlaggedWork && !hasFlaggedCall
                      || hasPathOrCallFlag && !hasFlaggedWork && !allCallsMatch
                      || !hasFlaggedWork && !allCallsMatch && callsSettled && !hasIoOrAddressedObserve
                      || hasInterlockRef && allCallsTargetKept && !hasIoOrAddressedObserve && !hasWorkWithMatchingCall && !allCallsMatch && callsSettled;
        return System.Tuple.Create(activeCallsToP, flagIsLeaf);
    }


    /// <summary>
    /// Builds one stub entry per distinct call target of p. CallTargetKey maps each active call to
    /// a pair key, and Distinct removes duplicates, keeping first-occurrence order. ApiCallResolver
    /// then maps each remaining key together with its zero-based position. Three calls keyed K1,
    /// K2, K1 thus yield two entries, at indices 0 and 1.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts([1, 1, 1, 1])]
internal static global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string, string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrCallSpec>, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, bool>> stubTargetsForSubordinate(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> origWorksById, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> pWorks, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrCallSpec> activeCallsToP, string p)
    {
        return global::Microsoft.FSharp.Collections.ListModule.MapIndexed<global::System.Tuple<string, string>, global::System.Tuple<int, string, string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrCallSpec>, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, bool>>(new ApiCallResolver(origWorksById, pWorks, activeCallsToP, p),
            global::Microsoft.FSharp.Collections.ListModule.Distinct(global::Microsoft.FSharp.Collections.ListModule.Map<global::Melronor.Ir.IrCallSpec, global::System.Tuple<string, string>>(new CallTargetKey(origWorksById, p), activeCallsToP)));
    }


    /// <summary>
    /// Labels a work by its system, adding the flow only when it is not root: system Press with
    /// flow Main gives Press.Main, and with flow root just Press. The comparison is exact, so Root
    /// is not treated as root.
    /// </summary>
    internal static string SystemFlowLabel(global::Melronor.Ir.IrWork sw)
    {
        if (string.Equals(sw.FlowName, "root"))
        {
            return sw.SystemName;
        }

        return string.Concat(sw.SystemName, ".", sw.FlowName);
    }


}
