/*
 * Computes an OriginPostureSummary for a ControlProjectIr. computeOriginPosture resolves every
 * call binding to a commanded work and an observed work, and keeps the calls whose caller is an
 * origin work. It then drops each origin call, or direct origin work, that a related origin call
 * or origin work covers through a shared mutex peer, and gathers the latch work ids that the
 * remaining entries manage. Relatedness comes from breadth-first walks: iby follows predecessor
 * call indices inside one work, and ibv with ReachesWithinOrigin follows work-to-work links in
 * either direction. The small FSharpFunc subclasses are closures handed to ListModule, and they
 * hold their captured project, id map and call list in fields. OriginPostureSummary is an
 * immutable record with F#-style structural equality, hashing and comparison.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// True when call index b follows call index a inside work w through the declared
        /// predecessor indices, one or more steps away.
        /// </summary>
        internal static bool iby(IrWork w, int a, int b)
        {
            // Breadth-first walk over the call bindings of w. Each dequeued index is tested
            // against every binding's PredecessorCallIndices through ContainsIndex. A binding's
            // CallIndex is enqueued only the first time visited.Add accepts it, so each index is
            // expanded at most once and cycles cannot loop forever. The start index a is never
            // seeded into visited, so iby(w, a, a) is true only when some chain of bindings leads
            // back to a.
            HashSet<int> visited = new HashSet<int>();
            Queue<int> q = new Queue<int>();
            q.Enqueue(a);
            while (q.Count > 0)
            {
                int srcIdx = q.Dequeue();
                // Every dequeued index rescans all bindings, so the cost is the number of expanded
                // indices times the number of bindings.
                foreach (IrCallSpec cb in w.CallBindings)
                {
                    if (ContainsIndex<IrCallSpec>(srcIdx, cb, cb.PredecessorCallIndices) && visited.Add(cb.CallIndex))
                    {
                        q.Enqueue(cb.CallIndex);
                    }
                }
            }
            // Example, taking each binding's predecessors as the indices ContainsIndex accepts:
            // bindings 1 (no predecessors), 2 (predecessor 1) and 3 (predecessor 2). From a = 1
            // the walk visits 2 and then 3, so iby(w, 1, 3) is true and iby(w, 3, 1) is false.
            return visited.Contains(b);
        }

        /// <summary>
        /// True when work b is reached from work a (or a from b) through non-reset edge groups that
        /// stay inside the origin works, one or more steps away.
        /// </summary>
        internal static bool ibv(ControlProjectIr ir, FSharpSet<string> originWorkIds, string a, string b)
        {
            // Direction is ignored: the result is true if either work reaches the other, so
            // SharedPeerCallMatcher and PeerOriginMatcher treat two origin works as related
            // whatever their order. The second walk runs only when the first one fails.
            return ReachesWithinOrigin(ir, originWorkIds, a, b) || ReachesWithinOrigin(ir, originWorkIds, b, a);
        }

        /// <summary>
        /// Uses the same queue pattern as iby, but the expansion step is handed to
        /// MarkReachableTargets. That method receives the shared visited set and queue, and the
        /// loop ends only when it stops enqueueing. The visited set compares ordinally, so ids that
        /// differ only in case stay distinct. fromId is not pre-marked, so it counts as reached
        /// from itself only if the expansion records it.
        /// </summary>
        internal static bool ReachesWithinOrigin(ControlProjectIr ir, FSharpSet<string> originWorkIds, string fromId, string toId)
        {
            HashSet<string> visited = new HashSet<string>(StringComparer.Ordinal);
            Queue<string> q = new Queue<string>();
            q.Enqueue(fromId);
            while (q.Count > 0)
            {
                MarkReachableTargets(ir, originWorkIds, visited, q, q.Dequeue());
            }
            return visited.Contains(toId);
        }

        /// <summary>
        /// Summarises the origin (homing) flow of a project: its entry and sink works, every call
        /// made from an origin work, the calls and direct origin works that no linked origin call
        /// covers, and the non-origin works whose latch the origin flow manages.
        /// </summary>
        public static OriginPostureSummary computeOriginPosture(ControlProjectIr ir)
        {
            // Map from work Id to work. MapModule.OfList adds pairs in list order, so when two
            // works share an Id, the later one in ir.Works wins every lookup.
            FSharpMap<string, IrWork> workById = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkIdKeySelector.Instance, ir.Works));
            List<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> calls = new List<Tuple<IrWork, IrCallSpec, IrWork, IrWork>>();
            // Callers are visited in DeclarationOrder by a stable sort, so ties keep their
            // ir.Works order. This fixes the order of allCalls and, through Choose and Filter, the
            // order of the call lists in the summary.
            foreach (IrWork w in ListModule.SortBy<IrWork, int>(DeclarationOrderSelector.Instance, ir.Works))
            {
                foreach (IrCallSpec cb in w.CallBindings)
                {
                    // The commanded work is the first work in ir.Works that CallTargetMatcher
                    // accepts. A binding whose target matches no work is skipped and appears in no
                    // later list.
                    FSharpOption<IrWork> targetCmd = ListModule.TryFind<IrWork>(new CallTargetMatcher(cb), ir.Works);
                    if (targetCmd == null)
                    {
                        continue;
                    }
                    // With no ObserveWorkIdOpt, the call observes its own target. With one,
                    // ObservationMatcher searches ir.Works, and if nothing matches, the Add below
                    // falls back to the target again, so every tuple carries an observed work.
                    FSharpOption<IrWork> obsWork = cb.ObserveWorkIdOpt == null
                        ? targetCmd
                        : ListModule.TryFind<IrWork>(new ObservationMatcher(targetCmd.Value, cb.ObserveWorkIdOpt.Value), ir.Works);
                    calls.Add(new Tuple<IrWork, IrCallSpec, IrWork, IrWork>(w, cb, targetCmd.Value, obsWork == null ? targetCmd.Value : obsWork.Value));
                }
            }
            // Each tuple is (caller, binding, commanded work, observed work). The same list feeds
            // OriginPostureCallFactory and OriginWorkSummarizer, and through them HasLatchedWork
            // and GetReachablePeerWorkIds.
            FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> allCalls = ListModule.OfSeq(calls);
            FSharpList<IrWork> originWorks = ListModule.Filter<IrWork>(IsOriginWorkPredicate.Instance, ir.Works);
            FSharpSet<string> originWorkIds = new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdSelector2.Instance, originWorks));
            // TailOrNull is null only for the empty F# list. The flag is therefore true when at
            // least one origin entry id is declared or at least one work is an origin work; sink
            // ids alone do not set it.
            bool hasOriginFlow = ir.OriginEntryWorkIds.TailOrNull != null || originWorks.TailOrNull != null;
            // Choose keeps only calls whose caller is an origin work, because
            // OriginPostureCallFactory returns None for all others.
            FSharpList<OriginPostureCallInfo> allOriginCalls = ListModule.Choose<Tuple<IrWork, IrCallSpec, IrWork, IrWork>, OriginPostureCallInfo>(new OriginPostureCallFactory(ir, workById, allCalls), allCalls);
            // A call stays terminal when no origin call, itself included, both relates to it
            // through iby or ibv and commands or observes one of its mutex peers. The check runs
            // over all pairs, so its cost grows with the square of the origin-call count, and each
            // pair may run reachability walks.
            FSharpList<OriginPostureCallInfo> terminalOriginCalls = ListModule.Filter<OriginPostureCallInfo>(new UnlinkedOriginCallPredicate(ir, allOriginCalls, originWorkIds), allOriginCalls);
            // Origin works that pass IsUnboundOriginWork go to OriginWorkSummarizer. It drops any
            // work with a reachable origin-work mutex peer. Each kept entry is (work,
            // HasLatchedWork result, reachable peer ids).
            FSharpList<Tuple<IrWork, bool, FSharpList<string>>> terminalDirectOriginWorks = ListModule.Choose<IrWork, Tuple<IrWork, bool, FSharpList<string>>>(new OriginWorkSummarizer(ir, workById, allCalls, originWorkIds), ListModule.Filter<IrWork>(IsUnboundOriginWork.Instance, ir.Works));
            List<string> managed = new List<string>();
            // For each terminal call, the managed ids are the observed work (when the call
            // latches) plus every reachable peer id. For each direct origin work, they are all of
            // its reachable peer ids. Duplicates are harmless because the result becomes a set.
            foreach (OriginPostureCallInfo c in terminalOriginCalls)
            {
                if (c.ObsIsActionLatchValue)
                {
                    managed.Add(c.ObsWorkValue.Id);
                }
                managed.AddRange(c.MutexLatchPeerIdsValue);
            }
            foreach (Tuple<IrWork, bool, FSharpList<string>> d in terminalDirectOriginWorks)
            {
                managed.AddRange(d.Item3);
            }
            // The gathered ids are filtered by NonOriginWorkLookup over workById before becoming a
            // set, so each surviving id appears once however many calls named it.
            FSharpSet<string> managedLatchWorkIds = new FSharpSet<string>(ListModule.Filter<string>(new NonOriginWorkLookup(workById), ListModule.OfSeq(managed)));
            // Entry and sink ids are taken straight from the project into sets, so duplicate
            // declarations collapse and an empty project list gives an empty set.
            return new OriginPostureSummary(hasOriginFlow, new FSharpSet<string>(ir.OriginEntryWorkIds), new FSharpSet<string>(ir.OriginSinkWorkIds), allOriginCalls, terminalOriginCalls, terminalDirectOriginWorks, managedLatchWorkIds);
        }

        /// <summary>Whole-project posture derived from ILD terminal evidence.</summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class OriginPostureSummary : IEquatable<OriginPostureSummary>
        {
            /// <summary>
            /// Stores the values as given, with no null checks or copying. The collections are
            /// immutable F# types, so the summary's contents cannot be swapped after construction.
            /// </summary>
            public OriginPostureSummary(
                bool hasOriginFlow,
                FSharpSet<string> originEntrySet,
                FSharpSet<string> originSinkSet,
                FSharpList<OriginPostureCallInfo> allOriginCalls,
                FSharpList<OriginPostureCallInfo> terminalOriginCalls,
                FSharpList<Tuple<IrWork, bool, FSharpList<string>>> terminalDirectOriginWorks,
                FSharpSet<string> managedLatchWorkIds)
            {
                HasOriginFlow2 = hasOriginFlow;
                OriginEntries = originEntrySet;
                OriginSinkSetValue = originSinkSet;
                AllOriginCalls2 = allOriginCalls;
                TerminalOriginCalls2 = terminalOriginCalls;
                TerminalDirectOriginWorks2 = terminalDirectOriginWorks;
                ManagedLatchWorkIds2 = managedLatchWorkIds;
            }

            public bool HasOriginFlow2 { get; }
            public FSharpSet<string> OriginEntries { get; }
            public FSharpSet<string> OriginSinkSetValue { get; }
            public FSharpList<OriginPostureCallInfo> AllOriginCalls2 { get; }
            public FSharpList<OriginPostureCallInfo> TerminalOriginCalls2 { get; }
            public FSharpList<Tuple<IrWork, bool, FSharpList<string>>> TerminalDirectOriginWorks2 { get; }
            public FSharpSet<string> ManagedLatchWorkIds2 { get; }

            /// <summary>
            /// Formats with F#'s %+A structured printer, which walks every field including nested
            /// works and calls, so output can be long for large projects.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<OriginPostureSummary, string>>(
                    new PrintfFormat<FSharpFunc<OriginPostureSummary, string>, Unit, string, string, OriginPostureSummary>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Fields are compared in declaration order, starting with the cheap boolean and
            /// stopping at the first difference. A null argument yields false rather than an
            /// exception.
            /// </summary>
            public bool Equals(OriginPostureSummary obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return HasOriginFlow2 == obj.HasOriginFlow2
                    && Equals(OriginEntries, obj.OriginEntries)
                    && Equals(OriginSinkSetValue, obj.OriginSinkSetValue)
                    && Equals(AllOriginCalls2, obj.AllOriginCalls2)
                    && Equals(TerminalOriginCalls2, obj.TerminalOriginCalls2)
                    && Equals(TerminalDirectOriginWorks2, obj.TerminalDirectOriginWorks2)
                    && Equals(ManagedLatchWorkIds2, obj.ManagedLatchWorkIds2);
            }

            /// <summary>
            /// Any argument that is not an OriginPostureSummary, including null, becomes null
            /// through the as cast and so compares unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                return Equals(obj as OriginPostureSummary);
            }

            /// <summary>
            /// Folds the field hashes with MixHash, from ManagedLatchWorkIds2 back to
            /// HasOriginFlow2, using 0 for null fields. Equal summaries get equal hashes as long as
            /// each field's own GetHashCode agrees with its Equals.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 0;
                hash = MixHash(hash, ManagedLatchWorkIds2?.GetHashCode() ?? 0);
                hash = MixHash(hash, TerminalDirectOriginWorks2?.GetHashCode() ?? 0);
                hash = MixHash(hash, TerminalOriginCalls2?.GetHashCode() ?? 0);
                hash = MixHash(hash, AllOriginCalls2?.GetHashCode() ?? 0);
                hash = MixHash(hash, OriginSinkSetValue?.GetHashCode() ?? 0);
                hash = MixHash(hash, OriginEntries?.GetHashCode() ?? 0);
                hash = MixHash(hash, HasOriginFlow2 ? 1 : 0);
                return hash;
            }

            /// <summary>
            /// Structural forms of GetHashCode, Equals and CompareTo, as an F# record has them; the
            /// fields are taken in declaration order with the caller's comparer.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                // Uses the same fold order and mixing as the parameterless GetHashCode, but hashes
                // each field with F# generic hashing under comp, so lists, sets and tuples hash
                // structurally.
                int hash = 0;
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ManagedLatchWorkIds2));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, TerminalDirectOriginWorks2));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, TerminalOriginCalls2));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, AllOriginCalls2));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, OriginSinkSetValue));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, OriginEntries));
                hash = MixHash(hash, HasOriginFlow2 ? 1 : 0);
                return hash;
            }

            /// <summary>
            /// Null or a different type gives false. Otherwise each field is compared with the
            /// caller's comparer, stopping at the first difference.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                OriginPostureSummary other = obj as OriginPostureSummary;
                return other != null
                    && HasOriginFlow2 == other.HasOriginFlow2
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, OriginEntries, other.OriginEntries)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, OriginSinkSetValue, other.OriginSinkSetValue)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, AllOriginCalls2, other.AllOriginCalls2)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, TerminalOriginCalls2, other.TerminalOriginCalls2)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, TerminalDirectOriginWorks2, other.TerminalDirectOriginWorks2)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ManagedLatchWorkIds2, other.ManagedLatchWorkIds2);
            }

            /// <summary>
            /// Orders lexicographically: HasOriginFlow2 first (false before true), then each field
            /// in declaration order, and the first non-zero result decides. A null argument places
            /// this instance after it. A non-null object of another type makes the cast throw
            /// InvalidCastException.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp)
            {
                OriginPostureSummary other = (OriginPostureSummary)obj;
                if (other == null)
                {
                    return 1;
                }
                int result = HasOriginFlow2.CompareTo(other.HasOriginFlow2);
                if (result == 0) result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, OriginEntries, other.OriginEntries);
                if (result == 0) result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, OriginSinkSetValue, other.OriginSinkSetValue);
                if (result == 0) result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, AllOriginCalls2, other.AllOriginCalls2);
                if (result == 0) result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, TerminalOriginCalls2, other.TerminalOriginCalls2);
                if (result == 0) result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, TerminalDirectOriginWorks2, other.TerminalDirectOriginWorks2);
                if (result == 0) result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ManagedLatchWorkIds2, other.ManagedLatchWorkIds2);
                return result;
            }

            /// <summary>
            /// In C#'s default unchecked context, overflow wraps instead of throwing. Example:
            /// MixHash(4, 0) = -1640531527 + (0 + (256 + 1)) = -1640531270. With hash 0, only the
            /// constant and the value remain, so MixHash(0, 1) = -1640531526.
            /// </summary>
            private static int MixHash(int hash, int value)
            {
                return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
            }
        }

        /// <summary>One call made from an origin work: caller, call, commanded and observed work,
        /// whether the observation latches, and the peer works it reaches.</summary>
        public sealed class OriginPostureCallInfo
        {
            /// <summary>
            /// Holds one entry of allOriginCalls as OriginPostureCallFactory builds it.
            /// MutexLatchPeerIdsValue never contains ObsWorkValue.Id, because the factory filters
            /// that id out.
            /// </summary>
            public OriginPostureCallInfo(IrWork callerWork, IrCallSpec callSpec, IrWork targetCmd, IrWork obsWork, bool obsIsActionLatch, FSharpList<string> mutexLatchPeerIds)
            {
                CallerWorkValue = callerWork;
                CallSpecValue = callSpec;
                TargetCmdValue = targetCmd;
                ObsWorkValue = obsWork;
                ObsIsActionLatchValue = obsIsActionLatch;
                MutexLatchPeerIdsValue = mutexLatchPeerIds;
            }

            public IrWork CallerWorkValue { get; }
            public IrCallSpec CallSpecValue { get; }
            public IrWork TargetCmdValue { get; }
            public IrWork ObsWorkValue { get; }
            public bool ObsIsActionLatchValue { get; }
            public FSharpList<string> MutexLatchPeerIdsValue { get; }
        }

        internal sealed class WorkIdKeySelector : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            internal WorkIdKeySelector()
            {
            }

            /// <summary>
            /// Yields (Id, work) pairs so MapModule.OfList can build the id lookup. A single shared
            /// Instance suffices because the function holds no state.
            /// </summary>
            public override Tuple<string, IrWork> Invoke(IrWork w)
            {
                return new Tuple<string, IrWork>(w.Id, w);
            }

            internal static readonly WorkIdKeySelector Instance = new WorkIdKeySelector();
        }

        internal sealed class DeclarationOrderSelector : FSharpFunc<IrWork, int>
        {
            internal DeclarationOrderSelector()
            {
            }

            /// <summary>
            /// Sort key that orders callers before their bindings are expanded in
            /// computeOriginPosture.
            /// </summary>
            public override int Invoke(IrWork x)
            {
                return x.DeclarationOrder;
            }

            internal static readonly DeclarationOrderSelector Instance = new DeclarationOrderSelector();
        }

        internal sealed class CallTargetMatcher : FSharpFunc<IrWork, bool>
        {
            public IrCallSpec CallSpec2;

            internal CallTargetMatcher(IrCallSpec callSpec)
            {
                CallSpec2 = callSpec;
            }

            /// <summary>
            /// First matches TargetWorkId against the work's Id or QualifiedId. Failing that, a
            /// work in the binding's TargetSystemName matches when its SourceName equals
            /// TargetWorkId. Example: TargetSystemName "Sys" with TargetWorkId "Clamp" matches a
            /// work whose SystemName is "Sys" and SourceName is "Clamp", whatever its Id.
            /// string.Equals is ordinal and treats two nulls as equal, so a work without a
            /// SystemName reaches the SourceName test for a binding without a TargetSystemName.
            /// </summary>
            public override bool Invoke(IrWork tw)
            {
                if (string.Equals(tw.Id, CallSpec2.TargetWorkId) || string.Equals(tw.QualifiedId, CallSpec2.TargetWorkId))
                {
                    return true;
                }
                if (string.Equals(tw.SystemName, CallSpec2.TargetSystemName))
                {
                    return string.Equals(tw.SourceName, CallSpec2.TargetWorkId);
                }
                return false;
            }
        }

        internal sealed class ObservationMatcher : FSharpFunc<IrWork, bool>
        {
            public IrWork targetCmd;
            public string obsRef;

            internal ObservationMatcher(IrWork targetCmd, string obsRef)
            {
                this.targetCmd = targetCmd;
                this.obsRef = obsRef;
            }

            /// <summary>
            /// An exact Id or QualifiedId match wins. Otherwise, only works in the commanded work's
            /// system are tried, matching either FlowName.SourceName or the bare SourceName.
            /// Example: obsRef "Line.Sensor" matches a same-system work with FlowName "Line" and
            /// SourceName "Sensor", and so does obsRef "Sensor". string.Concat treats a null
            /// FlowName as empty, which gives ".Sensor".
            /// </summary>
            public override bool Invoke(IrWork ow)
            {
                if (string.Equals(ow.Id, obsRef) || string.Equals(ow.QualifiedId, obsRef))
                {
                    return true;
                }
                if (string.Equals(ow.SystemName, targetCmd.SystemName))
                {
                    if (string.Equals(string.Concat(ow.FlowName, ".", ow.SourceName), obsRef))
                    {
                        return true;
                    }
                    return string.Equals(ow.SourceName, obsRef);
                }
                return false;
            }
        }

        internal sealed class ActionLatchCallFilter : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork>, bool>
        {
            public IrWork Work;

            internal ActionLatchCallFilter(IrWork work)
            {
                Work = work;
            }

            /// <summary>
            /// Accepts a call tuple only when its commanded work has Work's Id and the binding
            /// itself carries a latching ActionOpt. A binding without an ActionOpt is rejected
            /// here, whereas OriginPostureCallFactory would fall back to the observed work's
            /// ActionPolicy.
            /// </summary>
            public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork> call)
            {
                IrCallSpec callSpec = call.Item2;
                IrWork targetCmd = call.Item3;
                if (!string.Equals(targetCmd.Id, Work.Id))
                {
                    return false;
                }
                FSharpOption<ActionPolicy> action = callSpec.ActionOpt;
                return action != null && action.Value.IsActionLatch;
            }
        }

        internal sealed class OtherWorkIdFilter : FSharpFunc<string, bool>
        {
            public string WorkId;

            internal OtherWorkIdFilter(string workId)
            {
                WorkId = workId;
            }

            /// <summary>
            /// Keeps every id except WorkId, by ordinal comparison.
            /// </summary>
            public override bool Invoke(string y)
            {
                return !string.Equals(WorkId, y);
            }
        }

        internal sealed class MutexMembersSelector : FSharpFunc<IrMutex, FSharpList<string>>
        {
            public string WorkId;

            internal MutexMembersSelector(string workId)
            {
                WorkId = workId;
            }

            /// <summary>
            /// Returns the opposite side of a mutex pair that involves WorkId, or an empty list, so
            /// collecting over all mutexes yields every partner. Left is tested first, so a pair
            /// with WorkId on both sides returns WorkId itself. A partner named in several pairs is
            /// returned once per pair.
            /// </summary>
            public override FSharpList<string> Invoke(IrMutex m)
            {
                if (string.Equals(m.Left, WorkId))
                {
                    return FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty);
                }
                if (string.Equals(m.Right, WorkId))
                {
                    return FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty);
                }
                return FSharpList<string>.Empty;
            }
        }

        internal sealed class CallerIdFilter : FSharpFunc<string, bool>
        {
            public FSharpMap<string, IrWork> workById;
            public FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> allCalls;

            internal CallerIdFilter(FSharpMap<string, IrWork> workById, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> allCalls)
            {
                this.workById = workById;
                this.allCalls = allCalls;
            }

            /// <summary>
            /// Keeps a peer id only when it resolves through workById and HasLatchedWork reports
            /// that work latched within allCalls. Ids missing from the map are dropped instead of
            /// raising an error.
            /// </summary>
            public override bool Invoke(string pid)
            {
                FSharpOption<IrWork> work = MapModule.TryFind(pid, workById);
                if (work == null)
                {
                    return false;
                }
                return HasLatchedWork(allCalls, work.Value);
            }
        }

        internal sealed class ExceptIdFilter : FSharpFunc<string, bool>
        {
            public string ExcludedId;

            internal ExceptIdFilter(string excludedId)
            {
                ExcludedId = excludedId;
            }

            /// <summary>
            /// Performs the same test as OtherWorkIdFilter. OriginPostureCallFactory uses it to
            /// remove the observed work's own id from the peer list.
            /// </summary>
            public override bool Invoke(string y)
            {
                return !string.Equals(ExcludedId, y);
            }
        }

        internal sealed class OriginPostureCallFactory : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork>, FSharpOption<OriginPostureCallInfo>>
        {
            public ControlProjectIr Project;
            public FSharpMap<string, IrWork> workById;
            public FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> allCalls;

            internal OriginPostureCallFactory(ControlProjectIr project, FSharpMap<string, IrWork> workById, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> allCalls)
            {
                Project = project;
                this.workById = workById;
                this.allCalls = allCalls;
            }

            /// <summary>
            /// Builds the posture entry for one resolved call, or returns None when the caller is
            /// not an origin work.
            /// </summary>
            public override FSharpOption<OriginPostureCallInfo> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork> call)
            {
                IrWork callerWork = call.Item1;
                IrCallSpec callSpec = call.Item2;
                IrWork targetCmd = call.Item3;
                IrWork obsWork = call.Item4;
                if (!callerWork.IsOriginWork)
                {
                    return null;
                }
                FSharpOption<ActionPolicy> action = callSpec.ActionOpt;
                // An explicit action on the binding decides latching. The observed work's own
                // ActionPolicy counts only when the binding has none.
                bool latched = action != null
                    ? action.Value.IsActionLatch
                    : obsWork.ActionPolicy.IsActionLatch;
                // Peer ids reachable from the commanded work and from the observed work are
                // concatenated, de-duplicated keeping first occurrences in order, and stripped of
                // the observed id. Example: target peers [B; C] and observed peers [C; O], with
                // observed id O, give [B; C]. When a call observes its own target, both lookups
                // use the same id.
                FSharpList<string> peers = ListModule.Filter<string>(
                    new ExceptIdFilter(obsWork.Id),
                    ListModule.Distinct<string>(Operators.op_Append<string>(
                        GetReachablePeerWorkIds(Project, workById, allCalls, targetCmd.Id),
                        GetReachablePeerWorkIds(Project, workById, allCalls, obsWork.Id))));
                return FSharpOption<OriginPostureCallInfo>.Some(new OriginPostureCallInfo(callerWork, callSpec, targetCmd, obsWork, latched, peers));
            }
        }

        internal sealed class WorkIdSelector2 : FSharpFunc<IrWork, string>
        {
            internal WorkIdSelector2()
            {
            }

            public override string Invoke(IrWork w)
            {
                return w.Id;
            }

            internal static readonly WorkIdSelector2 Instance = new WorkIdSelector2();
        }

        internal sealed class IsOriginWorkPredicate : FSharpFunc<IrWork, bool>
        {
            internal IsOriginWorkPredicate()
            {
            }

            /// <summary>
            /// Origin membership comes only from the work's own IsOriginWork flag; the project's
            /// entry ids do not affect it.
            /// </summary>
            public override bool Invoke(IrWork w)
            {
                return w.IsOriginWork;
            }

            internal static readonly IsOriginWorkPredicate Instance = new IsOriginWorkPredicate();
        }

        internal sealed class EndpointRefMatcher : FSharpFunc<EndpointItem, bool>
        {
            public string srcId;

            internal EndpointRefMatcher(string srcId)
            {
                this.srcId = srcId;
            }

            /// <summary>
            /// Ordinal match of an endpoint's Ref against the id being searched; a null Ref matches
            /// only a null srcId.
            /// </summary>
            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, srcId);
            }
        }

        internal sealed class SharedPeerCallMatcher : FSharpFunc<OriginPostureCallInfo, bool>
        {
            public ControlProjectIr Project;
            public FSharpSet<string> originWorkIds;
            public OriginPostureCallInfo FirstCall;
            public FSharpSet<string> peers1;

            internal SharedPeerCallMatcher(ControlProjectIr project, FSharpSet<string> originWorkIds, OriginPostureCallInfo firstCall, FSharpSet<string> peers1)
            {
                Project = project;
                this.originWorkIds = originWorkIds;
                FirstCall = firstCall;
                this.peers1 = peers1;
            }

            /// <summary>
            /// The calls are related when they share a caller and the other call follows FirstCall
            /// by predecessor indices (one direction only), or when their callers reach each other
            /// within the origin flow in either direction. Only related calls go on to the check of
            /// whether the other call commands or observes a work in peers1. The graph walks run
            /// before the cheap set lookups, so each candidate pair can cost several searches.
            /// </summary>
            public override bool Invoke(OriginPostureCallInfo otherCall)
            {
                bool related =
                    (string.Equals(FirstCall.CallerWorkValue.Id, otherCall.CallerWorkValue.Id)
                        && iby(FirstCall.CallerWorkValue, FirstCall.CallSpecValue.CallIndex, otherCall.CallSpecValue.CallIndex))
                    || ibv(Project, originWorkIds, FirstCall.CallerWorkValue.Id, otherCall.CallerWorkValue.Id);
                if (!related)
                {
                    return false;
                }
                return SetModule.Contains(otherCall.TargetCmdValue.Id, peers1)
                    || SetModule.Contains(otherCall.ObsWorkValue.Id, peers1);
            }
        }

        internal sealed class UnlinkedOriginCallPredicate : FSharpFunc<OriginPostureCallInfo, bool>
        {
            public ControlProjectIr Project;
            public FSharpList<OriginPostureCallInfo> originCalls;
            public FSharpSet<string> originWorkIds;

            internal UnlinkedOriginCallPredicate(ControlProjectIr project, FSharpList<OriginPostureCallInfo> originCalls, FSharpSet<string> originWorkIds)
            {
                Project = project;
                this.originCalls = originCalls;
                this.originWorkIds = originWorkIds;
            }

            /// <summary>
            /// The peers are the mutex partners of both the observed work and the commanded work.
            /// The scan includes the call itself, which disqualifies itself only when iby or ibv
            /// reports it as following itself and one of its own works is among its peers.
            /// </summary>
            public override bool Invoke(OriginPostureCallInfo call)
            {
                FSharpSet<string> peers = new FSharpSet<string>(Operators.op_Append<string>(
                    GetMutexPeerWorkIds(Project, call.ObsWorkValue.Id),
                    GetMutexPeerWorkIds(Project, call.TargetCmdValue.Id)));
                return !ListModule.Exists<OriginPostureCallInfo>(new SharedPeerCallMatcher(Project, originWorkIds, call, peers), originCalls);
            }
        }

        internal sealed class PeerOriginMatcher : FSharpFunc<IrWork, bool>
        {
            public ControlProjectIr Project;
            public FSharpSet<string> originWorkIds;
            public IrWork Origin;
            public FSharpSet<string> peers;

            internal PeerOriginMatcher(ControlProjectIr project, FSharpSet<string> originWorkIds, IrWork origin, FSharpSet<string> peers)
            {
                Project = project;
                this.originWorkIds = originWorkIds;
                Origin = origin;
                this.peers = peers;
            }

            /// <summary>
            /// Another work counts only if it is an origin work, is a mutex partner of Origin, and
            /// reaches or is reached by Origin within the origin flow. The flag and set checks run
            /// before the walk.
            /// </summary>
            public override bool Invoke(IrWork otherOrigin)
            {
                if (otherOrigin.IsOriginWork && SetModule.Contains(otherOrigin.Id, peers))
                {
                    return ibv(Project, originWorkIds, Origin.Id, otherOrigin.Id);
                }
                return false;
            }
        }

        internal sealed class OriginWorkSummarizer : FSharpFunc<IrWork, FSharpOption<Tuple<IrWork, bool, FSharpList<string>>>>
        {
            public ControlProjectIr Project;
            public FSharpMap<string, IrWork> workById;
            public FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> allCalls;
            public FSharpSet<string> originWorkIds;

            internal OriginWorkSummarizer(ControlProjectIr project, FSharpMap<string, IrWork> workById, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> allCalls, FSharpSet<string> originWorkIds)
            {
                Project = project;
                this.workById = workById;
                this.allCalls = allCalls;
                this.originWorkIds = originWorkIds;
            }

            /// <summary>
            /// Drops the origin work when any project work passes PeerOriginMatcher, so only origin
            /// works with no related origin mutex partner become terminal direct works. Each kept
            /// work is paired with its latch status and its reachable peers.
            /// </summary>
            public override FSharpOption<Tuple<IrWork, bool, FSharpList<string>>> Invoke(IrWork ow)
            {
                FSharpSet<string> peers = new FSharpSet<string>(GetMutexPeerWorkIds(Project, ow.Id));
                if (ListModule.Exists<IrWork>(new PeerOriginMatcher(Project, originWorkIds, ow, peers), Project.Works))
                {
                    return null;
                }
                return FSharpOption<Tuple<IrWork, bool, FSharpList<string>>>.Some(
                    new Tuple<IrWork, bool, FSharpList<string>>(ow, HasLatchedWork(allCalls, ow), GetReachablePeerWorkIds(Project, workById, allCalls, ow.Id)));
            }
        }

        internal sealed partial class IsUnboundOriginWork : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// Stateless; computeOriginPosture applies it through the shared Instance to choose
            /// which origin works reach OriginWorkSummarizer.
            /// </summary>
            internal IsUnboundOriginWork()
            {
            }
        }
    }
}
