/*
 * Provides IR lowering helpers that build sort keys, canonicalize mutexes and edge groups, and
 * resolve endpoint and API references to works in a map keyed by work Id. Lookups go through
 * worksById: failed lookups are either dropped by ListModule.Choose or given an empty Uid so they
 * still sort deterministically. API call targets are made from an optional command reference and
 * an optional shortcut reference, and a reset API never contributes its shortcut. Active-system
 * checks through isActiveSystem decide which systems' APIs produce trigger chains and which sort
 * first.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
namespace Melronor.Ir
{
    public static partial class IrLowering
    {
        /// <summary>
        /// Key ordered Uid first, then Id, so two works with equal Uid are ordered by Id.
        /// </summary>
        internal static Tuple<string, string> resetRoundMutex(IrWork w) =>
            new Tuple<string, string>(w.Uid, w.Id);
        /// <summary>
        /// Yields an (Id, work) pair, which has the same key/value shape as the worksById maps used
        /// below.
        /// </summary>
        internal static Tuple<string, IrWork> resetRoundMutexDet(IrWork w) =>
            new Tuple<string, IrWork>(w.Id, w);
        /// <summary>
        /// Rebuilds the edge group with idx and idx + 1 as its second and third constructor
        /// arguments, ignoring the tuple's string key; for example, idx 3 gives 3 and 4. All other
        /// fields are copied unchanged.
        /// </summary>
        internal static IrEdgeGroup edges(int idx, Tuple<string, IrEdgeGroup> tupledArg)
        {
            var eg = tupledArg.Item2;
            return new IrEdgeGroup(eg.Uid, idx, idx + 1, eg.Scope, eg.Op, eg.IsTransfer, eg.IsReset, eg.IsExplicitReset, eg.IsSelfCycle, eg.Sources, eg.Targets);
        }
        internal static FSharpOption<Tuple<string, string>> resolveEndpoint(FSharpMap<string, IrWork> worksById, EndpointItem t)
        {
            var found = Microsoft.FSharp.Collections.MapModule.TryFind(t.Ref, worksById);
            // An F# None option surfaces as null in C#, so a null result means the Ref is not a
            // known work Id.
            if (found == null)
                return null;
            // Pairs the resolved work's Uid with the original Ref string.
            return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(found.Value.Uid, t.Ref));
        }
        /// <summary>
        /// Returns resolved sources, resolved targets, the edge group Uid and the tuple's key, in
        /// that order. Unresolved endpoints are dropped silently, and the remaining ones keep their
        /// list order.
        /// </summary>
        internal static Tuple<FSharpList<Tuple<string, string>>, FSharpList<Tuple<string, string>>, string, string> irFactorySourceTargetEdgeId(FSharpMap<string, IrWork> worksById, Tuple<string, IrEdgeGroup> tupledArg)
        {
            var str = tupledArg.Item1;
            var eg = tupledArg.Item2;
            var resolver = FSharpFunc<EndpointItem, FSharpOption<Tuple<string, string>>>.FromConverter(t => resolveEndpoint(worksById, t));
            return new Tuple<FSharpList<Tuple<string, string>>, FSharpList<Tuple<string, string>>, string, string>(
                Microsoft.FSharp.Collections.ListModule.Choose(resolver, eg.Sources),
                Microsoft.FSharp.Collections.ListModule.Choose(resolver, eg.Targets),
                eg.Uid,
                str);
        }
        internal static Tuple<string, string, string> mutexSortKeyPrefix(IrMutex m) =>
            new Tuple<string, string, string>(m.Scope, m.Left, m.Right);
        internal static Tuple<string, string> zoneMutexSortKeyPrefix(IrZoneMutex zm) =>
            new Tuple<string, string>(zm.Scope, zm.Name);
        /// <summary>
        /// An unknown Id maps to ("", mId). Because F# compares strings ordinally, the empty Uid
        /// places unresolved members ahead of any member whose Uid is non-empty.
        /// </summary>
        internal static Tuple<string, string> mutexSortKeyFromResolvedSet(FSharpMap<string, IrWork> worksById, string mId)
        {
            var found = Microsoft.FSharp.Collections.MapModule.TryFind(mId, worksById);
            if (found != null)
                return new Tuple<string, string>(found.Value.Uid, found.Value.Id);
            return new Tuple<string, string>("", mId);
        }
        /// <summary>
        /// ListModule.SortBy is stable, so members with equal (Uid, Id) keys keep their input
        /// order. Scope, Name and Capacity are passed through unchanged.
        /// </summary>
        internal static IrZoneMutex canonicalizeZoneMutex(FSharpMap<string, IrWork> worksById, IrZoneMutex zm) =>
            new IrZoneMutex(zm.Scope, zm.Name, zm.Capacity, Microsoft.FSharp.Collections.ListModule.SortBy(FSharpFunc<string, Tuple<string, string>>.FromConverter(mId => mutexSortKeyFromResolvedSet(worksById, mId)), zm.Members));
        /// <summary>
        /// Tags each API with its owning system's name, so later steps can resolve references
        /// within that system.
        /// </summary>
        internal static FSharpList<Tuple<string, ApiDecl>> systemApis(SystemDecl s) =>
            Microsoft.FSharp.Collections.ListModule.Map(FSharpFunc<ApiDecl, Tuple<string, ApiDecl>>.FromConverter(a => new Tuple<string, ApiDecl>(s.Name, a)), s.Apis);
        internal static Tuple<int, string> activeFirstSystemKey(SdfDocument sdf, ProjectDecl proj, FSharpSet<string> activeSet, SystemDecl s)
        {
            // Active systems get rank 0 and inactive ones rank 1. Sorting on (rank, name) puts all
            // active systems first, each group ordered by name.
            int rank = isActiveSystem(sdf, proj, activeSet, s.Name) ? 0 : 1;
            return new Tuple<int, string>(rank, s.Name);
        }
        internal static ApiDecl apiOfEntry(Tuple<string, ApiDecl> tupledArg) =>
            tupledArg.Item2;
        internal static FSharpOption<string> resolveQualifiedRef(FSharpMap<string, string> globalRefMap, FSharpMap<string, IrWork> worksById, string sysName, string r)
        {
            // Tries the system-qualified form "sys.r" first and accepts the mapped Id only if that
            // Id is also a key of worksById. Otherwise it falls back to tryResolveWorkId with no
            // option value.
            var qualified = sysName + "." + r;
            var found = Microsoft.FSharp.Collections.MapModule.TryFind(qualified, globalRefMap);
            if (found != null && Microsoft.FSharp.Collections.MapModule.ContainsKey(found.Value, worksById))
                return FSharpOption<string>.Some(found.Value);
            return tryResolveWorkId(globalRefMap, worksById, sysName, r, null);
        }
        /// <summary>
        /// Produces at most two work Ids, with the command target always before the shortcut
        /// target.
        /// </summary>
        internal static FSharpList<string> apiCallTargets(FSharpMap<string, string> globalRefMap, FSharpMap<string, IrWork> worksById, Tuple<string, ApiDecl> tupledArg)
        {
            var sysName = tupledArg.Item1;
            var api = tupledArg.Item2;
            var resolveCommand = workIdResolver(globalRefMap, worksById, sysName);
            var command = api.CommandRef == null ? null : resolveCommand.Invoke(api.CommandRef.Value);
            var commandTargets = command == null
                ? FSharpList<string>.Empty
                : FSharpList<string>.Cons(command.Value, FSharpList<string>.Empty);
            FSharpList<string> shortcutTargets;
            // A reset API's ShortcutRef is ignored even when it is present.
            if (api.IsReset)
            {
                shortcutTargets = FSharpList<string>.Empty;
            }
            else
            {
                var resolveShortcut = workIdResolver(globalRefMap, worksById, sysName);
                var shortcut = api.ShortcutRef == null ? null : resolveShortcut.Invoke(api.ShortcutRef.Value);
                shortcutTargets = shortcut == null
                    ? FSharpList<string>.Empty
                    : FSharpList<string>.Cons(shortcut.Value, FSharpList<string>.Empty);
            }
            return Microsoft.FSharp.Core.Operators.op_Append(commandTargets, shortcutTargets);
        }
        internal static bool apiInActiveSystem(SdfDocument sdf, ProjectDecl proj, FSharpSet<string> activeSet, Tuple<string, ApiDecl> tupledArg)
        {
            // Only the exact "ds2/v2" language version filters APIs by active system; every other
            // version lets all APIs through.
            if (!string.Equals(sdf.LanguageVersion, "ds2/v2"))
                return true;
            return isActiveSystem(sdf, proj, activeSet, tupledArg.Item1);
        }
        /// <summary>
        /// The string comparison is exact and ordinal, so any change in wording or spacing fails
        /// the match.
        /// </summary>
        internal static bool isStaticOnlyIndexedCallMessage(string y) =>
            string.Equals("Indexed Call binding is static-only; instance execution ownership/arbitration is not accepted", y);
        internal static bool isTargetWork(WorkDecl targetWork, SystemDecl targetSystem, FSharpOption<FlowDecl> targetFlow, IrWork w)
        {
            // A work matches only when its system name, flow name and Uid all agree. When
            // targetFlow is None, the flow name "root" is expected.
            if (string.Equals(w.SystemName, targetSystem.Name))
            {
                var flowName = targetFlow == null ? "root" : targetFlow.Value.Name;
                if (string.Equals(w.FlowName, flowName))
                    return string.Equals(w.Uid, targetWork.Uid);
            }
            return false;
        }
        internal static FSharpList<string> activeApiCallChain(SdfDocument sdf, ProjectDecl proj, FSharpSet<string> activeSet, FSharpList<IrWork> baseSortedWorks, Tuple<string, ApiDecl> tupledArg)
        {
            var sysName = tupledArg.Item1;
            var api = tupledArg.Item2;
            // APIs of inactive systems and reset APIs yield an empty chain without attempting
            // resolution.
            if (!isActiveSystem(sdf, proj, activeSet, sysName) || api.IsReset)
                return FSharpList<string>.Empty;
            return ResolveApiTriggerEdges(sdf, proj, activeSet, baseSortedWorks, sysName, api, null);
        }
        internal static Tuple<string, string> apiRoundSortKey(IrApiRound round) =>
            new Tuple<string, string>(round.SystemName, round.ApiName);
        internal static bool isActiveSystemNamed(SdfDocument sdf, ProjectDecl proj, FSharpSet<string> activeSet, string sysName, SystemDecl s)
        {
            // Returns true only for the system with the given name, and only if that system is
            // active.
            if (string.Equals(s.Name, sysName))
                return isActiveSystem(sdf, proj, activeSet, s.Name);
            return false;
        }
        internal static bool isResetLink(CausalLink link) =>
            link.Op.IsReset;
    }
}
