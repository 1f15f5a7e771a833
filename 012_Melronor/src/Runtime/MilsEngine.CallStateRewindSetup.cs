/*
 * Supplies the F# closure objects (FSharpFunc subclasses) that the engine hands to F# List, Map
 * and Set functions when it builds its runtime tables from the IR project and the feed. They pair
 * calls, works, APIs and edges with their keys, and they create initial call states. They also
 * filter edges and feed entries by scope, known API name and scan, and they compute rewind data
 * over causal adjacency maps. Closures with no context share one static Instance, while those that
 * need context capture it in public fields set by the constructor. The (name, flag) pairs from
 * ApiRewindPotentialPairer have the same shape as the map RewindCandidateSetBuilder reads, and
 * both use the same forward adjacency.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class MilsEngine
    {
        internal sealed partial class CallTargetMapper : FSharpFunc<MilsCall, Tuple<string, string>>
        {
            /// <summary>
            /// Keys the result by call.identifier, so building a map from these pairs keeps only
            /// one work id per identifier. The work id comes from resolveObserveWorkId applied to
            /// this partial class's WorkById map.
            /// </summary>
            public override Tuple<string, string> Invoke(MilsCall call)
            {
                return new Tuple<string, string>(call.identifier, resolveObserveWorkId(WorkById, call));
            }
        }
        /// <summary>
        /// Captures the work map and the call-to-observe map once, so ObserveWorkIdOf can be mapped
        /// over many calls without passing both maps on every call.
        /// </summary>
        internal sealed class CallWorkIdResolver : FSharpFunc<MilsCall, string>
        {
            [DebuggerNonUserCode]
            internal CallWorkIdResolver(FSharpMap<string, IrWork> byId, FSharpMap<string, string> observeByCallId)
            {
                this.WorkById = byId;
                this.observeByCallId = observeByCallId;
            }

            /// <summary>
            /// Delegates entirely to ObserveWorkIdOf, so any rule for calls without an observe
            /// entry is decided there and not here.
            /// </summary>
            public override string Invoke(MilsCall call)
            {
                return ObserveWorkIdOf(WorkById, observeByCallId, call);
            }

            public FSharpMap<string, IrWork> WorkById;

            public FSharpMap<string, string> observeByCallId;
        }

        /// <summary>
        /// Yields (identifier, call) pairs ready for Map.ofList. If two calls share an identifier,
        /// the later one wins in such a map.
        /// </summary>
        internal sealed class CallIdPairer : FSharpFunc<MilsCall, Tuple<string, MilsCall>>
        {
            [DebuggerNonUserCode]
            internal CallIdPairer()
            {
            }

            public override Tuple<string, MilsCall> Invoke(MilsCall call)
            {
                return new Tuple<string, MilsCall>(call.identifier, call);
            }

            internal static readonly CallIdPairer Instance = new CallIdPairer();
        }
        /// <summary>
        /// Projects a call to its callerName. This can serve as a grouping or lookup key.
        /// </summary>
        internal sealed class CallFekSelector : FSharpFunc<MilsCall, string>
        {
            [DebuggerNonUserCode]
            internal CallFekSelector()
            {
            }
            public override string Invoke(MilsCall call)
            {
                return call.callerName;
            }

            internal static readonly CallFekSelector Instance = new CallFekSelector();
        }

        /// <summary>
        /// Projects a call to its targetName, the counterpart of CallFekSelector.
        /// </summary>
        internal sealed class CallFelSelector : FSharpFunc<MilsCall, string>
        {
            [DebuggerNonUserCode]
            internal CallFelSelector()
            {
            }

            public override string Invoke(MilsCall call)
            {
                return call.targetName;
            }

            internal static readonly CallFelSelector Instance = new CallFelSelector();
        }

        /// <summary>
        /// Needs the whole project because IrSafetyInterlock.effectiveWorkInterlocks resolves a
        /// work's interlocks against project-wide data, not against the work alone.
        /// </summary>
        internal sealed class WorkInterlockPairer : FSharpFunc<IrWork, Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>>
        {
            [DebuggerNonUserCode]
            internal WorkInterlockPairer(ControlProjectIr ir)
            {
                this.Project = ir;
            }

            /// <summary>
            /// The list holds (work, spec) tuples as effectiveWorkInterlocks returns them. An empty
            /// list means the work has no effective interlocks.
            /// </summary>
            public override Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> Invoke(IrWork w)
            {
                return new Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(w.Id, IrSafetyInterlock.effectiveWorkInterlocks(Project, w));
            }

            public ControlProjectIr Project;

        }

        /// <summary>
        /// Yields (work Id, SystemInstanceId) pairs. These are the raw input that
        /// DistinctSecondItemsToArray reduces once grouped.
        /// </summary>
        internal sealed class WorkSystemInstancePairer : FSharpFunc<IrWork, Tuple<string, string>>
        {
            [DebuggerNonUserCode]
            internal WorkSystemInstancePairer()
            {
            }

            public override Tuple<string, string> Invoke(IrWork w)
            {
                return new Tuple<string, string>(w.Id, w.SystemInstanceId);
            }

            internal static readonly WorkSystemInstancePairer Instance = new WorkSystemInstancePairer();
        }

        /// <summary>
        /// Takes Item2 of a string pair. DistinctSecondItemsToArray uses it to pull values out of
        /// grouped pairs.
        /// </summary>
        internal sealed class SecondItemSelector : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal SecondItemSelector()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly SecondItemSelector Instance = new SecondItemSelector();
        }

        /// <summary>
        /// Reduces a (key, pairs) group to (key, array of distinct second items). The group shape
        /// is what List.groupBy produces.
        /// </summary>
        internal sealed class DistinctSecondItemsToArray : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, string[]>>
        {
            [DebuggerNonUserCode]
            internal DistinctSecondItemsToArray()
            {
            }

            /// <summary>
            /// Item1 is kept as the key unchanged. Only Item2 of each pair in the group matters for
            /// the output.
            /// </summary>
            public override Tuple<string, string[]> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
            {
                string item = tupledArg.Item1;
                FSharpList<Tuple<string, string>> item2 = tupledArg.Item2;
                // List.distinct keeps the first occurrence of each value in order. So ("S1",
                // [("w1","a"); ("w2","a"); ("w3","b")]) becomes ("S1", ["a"; "b"]), and an empty
                // group gives an empty array.
                return new Tuple<string, string[]>(item, ListModule.ToArray<string>(ListModule.Distinct<string>(ListModule.Map<Tuple<string, string>, string>(SecondItemSelector.Instance, item2))));
            }

            internal static readonly DistinctSecondItemsToArray Instance = new DistinctSecondItemsToArray();
        }

        /// <summary>
        /// Takes Item1 of a string pair, for use as a groupBy key over pair lists.
        /// </summary>
        internal sealed class PairFirstSelector : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal PairFirstSelector()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly PairFirstSelector Instance = new PairFirstSelector();
        }

        /// <summary>
        /// Seeds the per-call state table. Every call starts as "Unissued" with both numeric fields
        /// at 0, keyed by its identifier.
        /// </summary>
        internal sealed class InitialCallStateFactory : FSharpFunc<MilsCall, Tuple<string, MilsCallState>>
        {
            [DebuggerNonUserCode]
            internal InitialCallStateFactory()
            {
            }
            public override Tuple<string, MilsCallState> Invoke(MilsCall call)
            {
                // The identifier, callerName and targetName are copied into the state, so later
                // views can be read from the state without going back to the MilsCall.
                return new Tuple<string, MilsCallState>(call.identifier, new MilsCallState(call.identifier, call.callerName, call.targetName, "Unissued", 0, 0));
            }

            internal static readonly InitialCallStateFactory Instance = new InitialCallStateFactory();
        }

        /// <summary>
        /// Adapts ToWorkView to an FSharpFunc so that List.map or Seq.map can turn (id,
        /// WorkRuntimeState) entries into MilsWorkState views.
        /// </summary>
        internal sealed class WorkStateBuilder : FSharpFunc<Tuple<string, WorkRuntimeState>, MilsWorkState>
        {
            [DebuggerNonUserCode]
            internal WorkStateBuilder()
            {
            }

            public override MilsWorkState Invoke(Tuple<string, WorkRuntimeState> tupledArg)
            {
                return ToWorkView(tupledArg);
            }

            internal static readonly WorkStateBuilder Instance = new WorkStateBuilder();
        }

        /// <summary>
        /// Drops the key from a (id, state) map entry, for turning a state table back into a plain
        /// list of call states.
        /// </summary>
        internal sealed class CallStateFromEntry : FSharpFunc<Tuple<string, MilsCallState>, MilsCallState>
        {
            [DebuggerNonUserCode]
            internal CallStateFromEntry()
            {
            }
            public override MilsCallState Invoke(Tuple<string, MilsCallState> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly CallStateFromEntry Instance = new CallStateFromEntry();
        }

        /// <summary>
        /// Holds when the endpoint's Ref is in the captured active-scope set. The set lookup is an
        /// exact string match.
        /// </summary>
        internal sealed class ActiveScopeEndpointFilter : FSharpFunc<EndpointItem, bool>
        {
            [DebuggerNonUserCode]
            internal ActiveScopeEndpointFilter(FSharpSet<string> activeScope)
            {
                this.activeScope = activeScope;
            }

            /// <summary>
            /// Set.Contains on FSharpSet compares with the set's structural ordering, so case or
            /// spelling variants of a Ref do not match.
            /// </summary>
            public override bool Invoke(EndpointItem source)
            {
                return this.activeScope.Contains(source.Ref);
            }

            public FSharpSet<string> activeScope;

        }

        /// <summary>
        /// Keeps edges that can carry activity into or out of the active scope. At least one source
        /// must be in scope, and explicit reset edges never pass.
        /// </summary>
        internal sealed class ActiveScopeEdgeFilter2 : FSharpFunc<IrEdgeGroup, bool>
        {
            [DebuggerNonUserCode]
            internal ActiveScopeEdgeFilter2(FSharpSet<string> activeScope)
            {
                this.activeScope = activeScope;
            }

            /// <summary>
            /// The reset check comes first, so a reset edge is rejected even when all of its
            /// sources are in scope.
            /// </summary>
            public override bool Invoke(IrEdgeGroup edge)
            {
                if (!edge.IsExplicitReset)
                {
                    // An edge with no sources fails here, because List.exists over an empty list
                    // is false.
                    return ListModule.Exists<EndpointItem>(new ActiveScopeEndpointFilter(this.activeScope), edge.Sources);
                }

                return false;
            }

            public FSharpSet<string> activeScope;

        }

        /// <summary>
        /// Projects a feed API to its apiName, for example for listing or checking names.
        /// </summary>
        internal sealed class ApiNameSelector : FSharpFunc<MilsFeedApi, string>
        {
            [DebuggerNonUserCode]
            internal ApiNameSelector()
            {
            }

            public override string Invoke(MilsFeedApi api)
            {
                return api.apiName;
            }

            internal static readonly ApiNameSelector Instance = new ApiNameSelector();
        }

        /// <summary>
        /// Yields (apiName, api) pairs for building the apiByName map used by the known-API
        /// filters. With duplicate names, the later API wins in the map.
        /// </summary>
        internal sealed class ApiByNamePairer : FSharpFunc<MilsFeedApi, Tuple<string, MilsFeedApi>>
        {
            [DebuggerNonUserCode]
            internal ApiByNamePairer()
            {
            }
            public override Tuple<string, MilsFeedApi> Invoke(MilsFeedApi api)
            {
                return new Tuple<string, MilsFeedApi>(api.apiName, api);
            }

            internal static readonly ApiByNamePairer Instance = new ApiByNamePairer();
        }

        /// <summary>
        /// Returns the command's ScanCode, so commands can be sorted or grouped by the scan they
        /// belong to.
        /// </summary>
        internal sealed class CommandIndexSelector : FSharpFunc<MilsFeedCommand, int>
        {
            [DebuggerNonUserCode]
            internal CommandIndexSelector()
            {
            }

            public override int Invoke(MilsFeedCommand command)
            {
                return command.ScanCode;
            }

            internal static readonly CommandIndexSelector Instance = new CommandIndexSelector();
        }

        /// <summary>
        /// Drops feed commands whose ApiNameText names no API in the captured map, so later lookups
        /// by that name cannot miss.
        /// </summary>
        internal sealed class KnownApiCommandFilter : FSharpFunc<MilsFeedCommand, bool>
        {
            [DebuggerNonUserCode]
            internal KnownApiCommandFilter(FSharpMap<string, MilsFeedApi> apiByName)
            {
                this.apiByName = apiByName;
            }

            /// <summary>
            /// The check is a key lookup only, so an API entry with any content counts as known.
            /// </summary>
            public override bool Invoke(MilsFeedCommand command)
            {
                return this.apiByName.ContainsKey(command.ApiNameText);
            }

            public FSharpMap<string, MilsFeedApi> apiByName;

        }

        /// <summary>
        /// Applies the same known-API rule as KnownApiCommandFilter, here to auto entries.
        /// </summary>
        internal sealed class KnownApiAutoFilter : FSharpFunc<MilsFeedAuto, bool>
        {
            [DebuggerNonUserCode]
            internal KnownApiAutoFilter(FSharpMap<string, MilsFeedApi> apiByName)
            {
                this.apiByName = apiByName;
            }

            public override bool Invoke(MilsFeedAuto auto)
            {
                return this.apiByName.ContainsKey(auto.ApiNameText);
            }

            public FSharpMap<string, MilsFeedApi> apiByName;

        }

        /// <summary>
        /// Selects the feed rounds that belong to one API name, captured at construction.
        /// </summary>
        internal sealed class FeedRoundApiFilter : FSharpFunc<MilsFeedRound, bool>
        {
            [DebuggerNonUserCode]
            internal FeedRoundApiFilter(string apiName)
            {
                this.apiName = apiName;
            }

            public override bool Invoke(MilsFeedRound round)
            {
                // string.Equals(string, string) is ordinal and case-sensitive, and it treats two
                // nulls as equal. A round with a null name therefore matches only a null apiName.
                return string.Equals(round.ApiNameValue, this.apiName);
            }

            public string apiName;

        }

        /// <summary>
        /// A two-argument closure in the (key, value) shape used by Map.filter and Map.partition
        /// over a map from scan code to command list. Only the key is examined.
        /// </summary>
        internal sealed class ScanCommandDueCheck : OptimizedClosures.FSharpFunc<int, FSharpList<MilsFeedCommand>, bool>
        {
            [DebuggerNonUserCode]
            internal ScanCommandDueCheck(int scan)
            {
                this.scan = scan;
            }

            /// <summary>
            /// Due when the entry's scan code has been reached. With scan = 5, an entry at 5 passes
            /// and one at 6 does not. The command list argument is ignored.
            /// </summary>
            public override bool Invoke(int at, FSharpList<MilsFeedCommand> _arg1)
            {
                return at >= this.scan;
            }

            public int scan;

        }

        /// <summary>
        /// Decides whether an auto entry is still in effect at the captured scan.
        /// </summary>
        internal sealed class AutoDueCheck : FSharpFunc<MilsFeedAuto, bool>
        {
            [DebuggerNonUserCode]
            internal AutoDueCheck(int scan)
            {
                this.scan = scan;
            }

            /// <summary>
            /// ToScanCode is an optional end scan. With no end scan the entry is always kept. With
            /// one, it is kept only while that end lies strictly after the current scan.
            /// </summary>
            public override bool Invoke(MilsFeedAuto auto)
            {
                int num;
                FSharpOption<int> after = auto.ToScanCode;
                int scan;
                // A None FSharpOption is represented as null, so this test is the None case.
                if (after == null)
                {
                    num = 1;
                }
                else
                {
                    FSharpOption<int> fsharpOption = after;
                    scan = this.scan;
                    int num2 = fsharpOption.Value;
                    // The comparison is strict, so an auto ends on its end scan itself. With scan
                    // = 10, an end of 12 keeps the entry and an end of 10 drops it.
                    num = ((num2 > scan) ? 1 : 0);
                }
                return (byte)num != 0;
            }

            public int scan;

        }

        /// <summary>
        /// Yields (EdgeIndex, edge) pairs for a map from index to edge group.
        /// </summary>
        internal sealed class EdgeIndexPairer : FSharpFunc<IrEdgeGroup, Tuple<int, IrEdgeGroup>>
        {
            [DebuggerNonUserCode]
            internal EdgeIndexPairer()
            {
            }

            public override Tuple<int, IrEdgeGroup> Invoke(IrEdgeGroup edge)
            {
                return new Tuple<int, IrEdgeGroup>(edge.EdgeIndex, edge);
            }

            internal static readonly EdgeIndexPairer Instance = new EdgeIndexPairer();
        }

        internal sealed class PairSecondSelector2 : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal PairSecondSelector2()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly PairSecondSelector2 Instance = new PairSecondSelector2();
        }

        /// <summary>
        /// Turns a (key, pairs) group into (key, list of second items) with duplicates and order
        /// kept. This differs from DistinctSecondItemsToArray, which removes repeats and returns an
        /// array.
        /// </summary>
        internal sealed class GroupSecondsByKey : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
        {
            [DebuggerNonUserCode]
            internal GroupSecondsByKey()
            {
            }

            public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
            {
                string item = tupledArg.Item1;
                FSharpList<Tuple<string, string>> item2 = tupledArg.Item2;
                // ("a", [("a","x"); ("a","x")]) gives ("a", ["x"; "x"]). Only Item2 of each pair
                // survives.
                return new Tuple<string, FSharpList<string>>(item, ListModule.Map<Tuple<string, string>, string>(PairSecondSelector2.Instance, item2));
            }

            internal static readonly GroupSecondsByKey Instance = new GroupSecondsByKey();
        }

        internal sealed class PairFirstItemSelector : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal PairFirstItemSelector()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly PairFirstItemSelector Instance = new PairFirstItemSelector();
        }

        internal sealed partial class EdgeTupleListSelector : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
        {
            [DebuggerNonUserCode]
            internal EdgeTupleListSelector()
            {
            }


            /// <summary>Every source of the edge group paired with every target, by reference.</summary>
            public override FSharpList<Tuple<string, string>> Invoke(IrEdgeGroup edge) =>
                ListModule.Collect<EndpointItem, Tuple<string, string>>(
                    FSharpFunc<EndpointItem, FSharpList<Tuple<string, string>>>.FromConverter(s =>
                        ListModule.Map<EndpointItem, Tuple<string, string>>(
                            FSharpFunc<EndpointItem, Tuple<string, string>>.FromConverter(t => new Tuple<string, string>(s.Ref, t.Ref)),
                            edge.Targets)),
                    edge.Sources);

            /// <summary>
            /// The pairs come out source by source, each followed by all targets in order. Sources
            /// [a; b] with targets [x] give [(a,x); (b,x)], and an empty side gives an empty list.
            /// </summary>
            internal static readonly EdgeTupleListSelector Instance = new EdgeTupleListSelector();
        }

        /// <summary>
        /// Keeps only ordinary edges. Explicit reset edges and self-cycle edges are both excluded,
        /// so pair lists built from the remaining edges hold no reset links.
        /// </summary>
        internal sealed class NonSelfCycleEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            [DebuggerNonUserCode]
            internal NonSelfCycleEdgeFilter()
            {
            }
            public override bool Invoke(IrEdgeGroup edge)
            {
                // The reset check comes first, so a reset edge is excluded whether or not it is
                // also a self cycle.
                if (!edge.IsExplicitReset)
                {
                    return !edge.IsSelfCycle;
                }

                return false;
            }

            internal static readonly NonSelfCycleEdgeFilter Instance = new NonSelfCycleEdgeFilter();
        }

        /// <summary>
        /// Takes Item2 of a string pair. PairListSecondsGrouper uses it.
        /// </summary>
        internal sealed class PairSecondElementSelector : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal PairSecondElementSelector()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly PairSecondElementSelector Instance = new PairSecondElementSelector();
        }

        /// <summary>
        /// Groups the seconds of a pair list under its key with duplicates kept. It works the same
        /// way as GroupSecondsByKey.
        /// </summary>
        internal sealed class PairListSecondsGrouper : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
        {
            [DebuggerNonUserCode]
            internal PairListSecondsGrouper()
            {
            }

            public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
            {
                string item = tupledArg.Item1;
                FSharpList<Tuple<string, string>> item2 = tupledArg.Item2;
                return new Tuple<string, FSharpList<string>>(item, ListModule.Map<Tuple<string, string>, string>(PairSecondElementSelector.Instance, item2));
            }

            internal static readonly PairListSecondsGrouper Instance = new PairListSecondsGrouper();
        }

        /// <summary>
        /// Takes Item1 of a string pair, for use as a groupBy key.
        /// </summary>
        internal sealed class PairFirstElementSelector : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal PairFirstElementSelector()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly PairFirstElementSelector Instance = new PairFirstElementSelector();
        }

        internal sealed partial class EdgeTuplePairListSelector : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
        {
            [DebuggerNonUserCode]
            internal EdgeTuplePairListSelector()
            {
            }


            /// <summary>Every source of the edge group paired with every target, by reference.</summary>
            public override FSharpList<Tuple<string, string>> Invoke(IrEdgeGroup edge) =>
                ListModule.Collect<EndpointItem, Tuple<string, string>>(
                    FSharpFunc<EndpointItem, FSharpList<Tuple<string, string>>>.FromConverter(s =>
                        ListModule.Map<EndpointItem, Tuple<string, string>>(
                            FSharpFunc<EndpointItem, Tuple<string, string>>.FromConverter(t => new Tuple<string, string>(s.Ref, t.Ref)),
                            edge.Targets)),
                    edge.Sources);

            /// <summary>
            /// The pairs are ordered by source, then by target. An edge with no sources or no
            /// targets gives no pairs.
            /// </summary>
            internal static readonly EdgeTuplePairListSelector Instance = new EdgeTuplePairListSelector();
        }

        /// <summary>
        /// Applies the same rule as NonSelfCycleEdgeFilter: an edge is kept only when it is neither
        /// an explicit reset nor a self cycle.
        /// </summary>
        internal sealed class ExcludeSelfCycleEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            [DebuggerNonUserCode]
            internal ExcludeSelfCycleEdgeFilter()
            {
            }
            public override bool Invoke(IrEdgeGroup edge)
            {
                if (!edge.IsExplicitReset)
                {
                    return !edge.IsSelfCycle;
                }

                return false;
            }

            internal static readonly ExcludeSelfCycleEdgeFilter Instance = new ExcludeSelfCycleEdgeFilter();
        }

        /// <summary>
        /// Tests whether an observed work leads causally to the API's command work. It starts from
        /// the observed work's forward neighbours and searches the forward adjacency.
        /// </summary>
        internal sealed class CausalPredecessorOfApiPredicate : FSharpFunc<string, bool>
        {
            [DebuggerNonUserCode]
            internal CausalPredecessorOfApiPredicate(FSharpMap<string, FSharpList<string>> causalForwardAdj, MilsFeedApi api)
            {
                this.causalForwardAdj = causalForwardAdj;
                this.api = api;
            }

            /// <summary>
            /// obsId is looked up in causalForwardAdj. An id with no entry has no successors, so
            /// the test is false unless CollectReachable yields the command from an empty start.
            /// </summary>
            public override bool Invoke(string obsId)
            {
                FSharpMap<string, FSharpList<string>> item = this.causalForwardAdj;
                FSharpOption<FSharpList<string>> fsharpOption = MapModule.TryFind<string, FSharpList<string>>(obsId, this.causalForwardAdj);
                FSharpList<string> empty = FSharpList<string>.Empty;
                FSharpList<string> fsharpList;
                // A None option is null here, so a missing adjacency entry becomes the empty
                // neighbour list.
                if (fsharpOption == null)
                {
                    fsharpList = empty;
                }
                else
                {
                    FSharpOption<FSharpList<string>> fsharpOption2 = fsharpOption;
                    fsharpList = fsharpOption2.Value;
                }
                // The search starts from the neighbours rather than from obsId itself. So a
                // command reached only through a path of at least one step counts.
                return CollectReachable(item, fsharpList).Contains(this.api.commandWorkId);
            }

            public FSharpMap<string, FSharpList<string>> causalForwardAdj;

            public MilsFeedApi api;

        }

        /// <summary>
        /// Flags each API that may need rewinding, as (apiName, flag). The flag is set when some
        /// observed work can causally reach the command work, or when the API self-loops and has
        /// nothing to observe.
        /// </summary>
        internal sealed class ApiRewindPotentialPairer : FSharpFunc<MilsFeedApi, Tuple<string, bool>>
        {
            [DebuggerNonUserCode]
            internal ApiRewindPotentialPairer(FSharpMap<string, FSharpList<string>> causalForwardAdj)
            {
                this.causalForwardAdj = causalForwardAdj;
            }

            public override Tuple<string, bool> Invoke(MilsFeedApi api)
            {
                string name = api.apiName;
                Tuple<string, bool> result;
                // For an F# list, TailOrNull is null only on the empty list. So this branch needs
                // no observe works and selfLooping set.
                if (api.observeWorkIds.TailOrNull == null && api.selfLooping)
                {
                    result = new Tuple<string, bool>(name, true);
                }
                else
                {
                    // An API with no observe works and no self loop ends here with false, because
                    // List.exists over an empty list is false.
                    result = new Tuple<string, bool>(name, ListModule.Exists<string>(new CausalPredecessorOfApiPredicate(causalForwardAdj, api), api.observeWorkIds));
                }
                return result;
            }

            public FSharpMap<string, FSharpList<string>> causalForwardAdj;

        }

        /// <summary>
        /// Returns the forward neighbours of one work id, or the empty list if it has none. This
        /// lets List.collect gather the first step from several observe works at once.
        /// </summary>
        internal sealed class CausalForwardLookup : FSharpFunc<string, FSharpList<string>>
        {
            [DebuggerNonUserCode]
            internal CausalForwardLookup(FSharpMap<string, FSharpList<string>> causalForwardAdj)
            {
                this.causalForwardAdj = causalForwardAdj;
            }

            public override FSharpList<string> Invoke(string obsId)
            {
                FSharpMap<string, FSharpList<string>> item = this.causalForwardAdj;
                FSharpOption<FSharpList<string>> fsharpOption = MapModule.TryFind<string, FSharpList<string>>(obsId, item);
                FSharpList<string> empty = FSharpList<string>.Empty;
                FSharpList<string> fsharpList;
                // The empty-list default keeps unknown ids from failing the whole collect. They
                // simply contribute no neighbours.
                if (fsharpOption == null)
                {
                    fsharpList = empty;
                }
                else
                {
                    FSharpOption<FSharpList<string>> fsharpOption2 = fsharpOption;
                    fsharpList = fsharpOption2.Value;
                }
                return fsharpList;
            }

            public FSharpMap<string, FSharpList<string>> causalForwardAdj;

        }

        /// <summary>
        /// Its (element, state) argument order matches List.foldBack's folder, so folding a list
        /// through it removes every listed value from the set.
        /// </summary>
        internal sealed class SetRemoveFolder : OptimizedClosures.FSharpFunc<string, FSharpSet<string>, FSharpSet<string>>
        {
            [DebuggerNonUserCode]
            internal SetRemoveFolder()
            {
            }

            /// <summary>
            /// Removing a value that is not present leaves the set unchanged, so repeated or absent
            /// observe ids are harmless.
            /// </summary>
            public override FSharpSet<string> Invoke(string value, FSharpSet<string> set)
            {
                return set.Remove(value);
            }

            internal static readonly SetRemoveFolder Instance = new SetRemoveFolder();
        }

        /// <summary>
        /// Computes, for each API, the set of works lying causally between its observe works and
        /// its command work. These works are the candidates to rewind.
        /// </summary>
        internal sealed class RewindCandidateSetBuilder : FSharpFunc<MilsFeedApi, Tuple<string, FSharpSet<string>>>
        {
            [DebuggerNonUserCode]
            internal RewindCandidateSetBuilder(FSharpMap<string, FSharpList<string>> causalForwardAdj, FSharpMap<string, FSharpList<string>> causalBackwardAdj, FSharpMap<string, bool> potentialRewindByApi)
            {
                this.causalForwardAdj = causalForwardAdj;
                this.causalBackwardAdj = causalBackwardAdj;
                this.potentialRewindByApi = potentialRewindByApi;
            }

            public override Tuple<string, FSharpSet<string>> Invoke(MilsFeedApi api)
            {
                // An API with no entry in potentialRewindByApi is treated like one flagged false.
                FSharpOption<bool> fsharpOption = MapModule.TryFind<string, bool>(api.apiName, this.potentialRewindByApi);
                bool flag;
                if (fsharpOption == null)
                {
                    flag = false;
                }
                else
                {
                    FSharpOption<bool> fsharpOption2 = fsharpOption;
                    flag = fsharpOption2.Value;
                }
                bool flag2 = flag;
                Tuple<string, FSharpSet<string>> result;
                // Unflagged APIs still produce an entry with an empty set, so callers can look up
                // every API name.
                if (!flag2)
                {
                    result = new Tuple<string, FSharpSet<string>>(api.apiName, SetModule.Empty<string>());
                }
                else
                {
                    // The forward set starts from the successors of all observe works together. It
                    // holds what the observes can lead to.
                    FSharpList<string> source = ListModule.Collect<string, string>(new CausalForwardLookup(this.causalForwardAdj), api.observeWorkIds);
                    FSharpSet<string> fsharpSet = CollectReachable(this.causalForwardAdj, source);
                    FSharpMap<string, FSharpList<string>> item = this.causalBackwardAdj;
                    // The backward set starts from the predecessors of the command work. It holds
                    // what can lead to the command. A command with no entry starts from the empty
                    // list.
                    FSharpOption<FSharpList<string>> fsharpOption3 = MapModule.TryFind<string, FSharpList<string>>(api.commandWorkId, this.causalBackwardAdj);
                    FSharpList<string> empty = FSharpList<string>.Empty;
                    FSharpList<string> fsharpList;
                    if (fsharpOption3 == null)
                    {
                        fsharpList = empty;
                    }
                    else
                    {
                        FSharpOption<FSharpList<string>> fsharpOption4 = fsharpOption3;
                        fsharpList = fsharpOption4.Value;
                    }
                    // The intersection of the two sets keeps only works on some path from an
                    // observe to the command.
                    FSharpSet<string> item2 = CollectReachable(item, fsharpList);
                    string name = api.apiName;
                    SetRemoveFolder folder = SetRemoveFolder.Instance;
                    FSharpList<string> observeWorkIds = api.observeWorkIds;
                    string commandWorkId = api.commandWorkId;
                    // The command and every observe work are then removed from the intersection.
                    // For example, with O→A→C and A→B, and CollectReachable giving all nodes
                    // reachable from its start list, the forward set is {A,B,C} and the backward
                    // set is {A,O}. The intersection is {A}, and it stays {A} after removing C and
                    // O.
                    result = new Tuple<string, FSharpSet<string>>(name, ListModule.FoldBack<string, FSharpSet<string>>(folder, observeWorkIds, SetModule.Intersect<string>(fsharpSet, item2).Remove(commandWorkId)));
                }
                return result;
            }

            public FSharpMap<string, FSharpList<string>> causalForwardAdj;

            public FSharpMap<string, FSharpList<string>> causalBackwardAdj;

            public FSharpMap<string, bool> potentialRewindByApi;

        }

        internal sealed partial class BackwardAdjacencyLookup : FSharpFunc<string, FSharpList<string>>
        {
            /// <summary>
            /// Captures the backward adjacency map, in which each work id maps to its causal
            /// predecessors.
            /// </summary>
            [DebuggerNonUserCode]
            internal BackwardAdjacencyLookup(FSharpMap<string, FSharpList<string>> causalBackwardAdj)
            {
                this.causalBackwardAdj = causalBackwardAdj;
            }

            /// <summary>
            /// Shares the shape of causalForwardAdj: work id to a list of adjacent ids, with absent
            /// keys meaning no neighbours.
            /// </summary>
            public FSharpMap<string, FSharpList<string>> causalBackwardAdj;

        }

    }
}
