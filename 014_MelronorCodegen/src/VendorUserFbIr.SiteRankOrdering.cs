/*
 * Function objects that order the calls grouped under each target, pick fields out of call tuples,
 * and combine VendorBoolTree conditions. SortedCallGroupFunction takes one (target id, calls)
 * group and sorts its calls with ListModule.SortBy, using a CallOrderKeyFunction built from its
 * own captured IR, fractal-kernel flag, rank table and depth array plus that group's id. The
 * selector and projector classes turn groups or call tuples into ids, (Uid, Id) pairs or int ranks
 * for sorting and mapping. The combiner classes wrap vbAnd or OrTrees so they can be used in folds
 * and reductions. DagAdjacencyProbe and RankedWorkProjector close over a DAG adjacency array and
 * the bottom-up rank table.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        internal sealed partial class CallOrderKeyFunction : FSharpFunc<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>, Tuple<Tuple<int, int>, Tuple<string, string, string>, string, string, int>>
        {
            /// <summary>
            /// Builds the sort key for one (site index, call tuple) entry. Tuples compare element
            /// by element, so fields later in the key only break ties. When isV2FractalCallKernel
            /// is set, the first element is (negated bottom-up rank of the target, shared depth at
            /// this site index). Negating the rank puts higher-ranked targets first: rank 3 gives
            /// -3, which sorts before rank 1 at -1. When the flag is clear, every entry gets (0,
            /// 0), so CallArbitration.order decides first. Target Uid, target Id and CallIndex then
            /// settle any remaining ties.
            /// </summary>
            public override Tuple<Tuple<int, int>, Tuple<string, string, string>, string, string, int> Invoke(Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> tupledArg)
            {
                // The int half of the pair is used as an index into v2SiteSharedDepth, so it must
                // lie within that array whenever the fractal flag is set.
                int other = tupledArg.Item1;
                Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tuple = tupledArg.Item2;
                // The first IrWork in the inner tuple is the target whose Id is looked up in
                // callBottomUpRank. On the fractal path that lookup throws if the Id is absent.
                IrWork target = tuple.Item1;
                IrCallSpec call = tuple.Item2;
                // The depth and rank lookups sit inside the conditional, so they only run on the
                // fractal path. With the flag clear, a missing rank entry or an out-of-range index
                // cannot fail here.
                return new Tuple<Tuple<int, int>, Tuple<string, string, string>, string, string, int>(isV2FractalCallKernel ? new Tuple<int, int>(-callBottomUpRank[target.Id], v2SiteSharedDepth[other]) : new Tuple<int, int>(0, 0), CallArbitration.order(ir, tid, call), target.Uid, target.Id, call.CallIndex);
            }
        }

        /// <summary>
        /// Maps one (target id, call list) group to the same id with its calls sorted. The group id
        /// and the list pass through together, so a list of groups keeps its shape.
        /// </summary>
        internal sealed class SortedCallGroupFunction : FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>>
        {
            /// <summary>
            /// The IR handed to CallArbitration.order when each key is built.
            /// </summary>
            public Melronor.Ir.ControlProjectIr ir;

            /// <summary>
            /// Switches the rank/depth prefix of the sort key on or off.
            /// </summary>
            public bool isV2FractalCallKernel;

            /// <summary>
            /// Bottom-up rank for each work Id. It is read through the indexer, so on the fractal
            /// path every target Id must be present.
            /// </summary>
            public Dictionary<string, int> callBottomUpRank;

            /// <summary>
            /// Shared depth for each site, indexed by the int half of each call entry.
            /// </summary>
            public int[] v2SiteSharedDepth;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SortedCallGroupFunction(Melronor.Ir.ControlProjectIr ir, bool isV2FractalCallKernel, Dictionary<string, int> callBottomUpRank, int[] v2SiteSharedDepth)
            {
                // The constructor only stores the references it is given. The dictionary and array
                // are not copied, so later changes by their owner show up in the keys.
                this.ir = ir;
                this.isV2FractalCallKernel = isV2FractalCallKernel;
                this.callBottomUpRank = callBottomUpRank;
                this.v2SiteSharedDepth = v2SiteSharedDepth;
            }

            public override Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>> Invoke(Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>> tupledArg)
            {
                // The group's id becomes the tid used by CallArbitration.order for every call in
                // the group.
                string tid = tupledArg.Item1;
                FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> list = tupledArg.Item2;
                // A new key function is made per group because it captures this group's tid.
                // ListModule.SortBy is a stable sort, so calls with equal keys keep the order they
                // came in.
                return new Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>(tid, ListModule.SortBy(new CallOrderKeyFunction(ir, isV2FractalCallKernel, callBottomUpRank, v2SiteSharedDepth, tid), list));
            }
        }

        /// <summary>
        /// Returns the Id of the third IrWork in a call entry's inner tuple, so that entries can be
        /// grouped or keyed by that work.
        /// </summary>
        internal sealed class WorkIdSelector6 : FSharpFunc<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>, string>
        {
            /// <summary>
            /// Shared single instance, since the selector holds no state.
            /// </summary>
            internal static readonly WorkIdSelector6 Instance = new WorkIdSelector6();

            public override string Invoke(Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> tupledArg)
            {
                int item = tupledArg.Item1;
                Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tuple = tupledArg.Item2;
                // Only the third tuple element is read. The site index and the other works are
                // ignored.
                return tuple.Item3.Id;
            }
        }

        /// <summary>
        /// Sort key for a group: looks up the group's id in workById and returns that work's (Uid,
        /// Id). Groups therefore sort by Uid first, with Id breaking ties.
        /// </summary>
        internal sealed class SitePairSortKeyer : FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, Tuple<string, string>>
        {
            /// <summary>
            /// Map from work Id to IrWork. The FSharpMap indexer throws KeyNotFoundException when a
            /// group id has no entry.
            /// </summary>
            public FSharpMap<string, IrWork> workById;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SitePairSortKeyer(FSharpMap<string, IrWork> workById)
            {
                this.workById = workById;
            }

            public override Tuple<string, string> Invoke(Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>> tupledArg)
            {
                string item = tupledArg.Item1;
                // Group ids must all be keys of workById, or sorting the groups throws at this
                // lookup.
                IrWork irWork = workById[item];
                return new Tuple<string, string>(irWork.Uid, irWork.Id);
            }
        }

        /// <summary>
        /// Returns just the group's id, for mapping a list of groups to their ids.
        /// </summary>
        internal sealed class KeySelector : FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, string>
        {
            internal static readonly KeySelector Instance = new KeySelector();

            public override string Invoke(Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>> tupledArg)
            {
                return tupledArg.Item1;
            }
        }

        /// <summary>
        /// Applies its stored mapping to every group in a list and keeps the list order. With
        /// KeySelector as the mapping, groups [("a", ...), ("b", ...)] become ["a", "b"].
        /// </summary>
        internal sealed class MappedListSelector : FSharpFunc<FSharpList<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>>, FSharpList<string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, string> mapping;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal MappedListSelector(FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, string> mapping)
            {
                this.mapping = mapping;
            }

            public override FSharpList<string> Invoke(FSharpList<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>> list)
            {
                // ListModule.Map builds a new list and leaves the input list unchanged.
                return ListModule.Map(mapping, list);
            }
        }

        /// <summary>
        /// Forwards an int to an already partly applied string function. It is the second stage of
        /// CurriedStringFactory.
        /// </summary>
        internal sealed class BoundStringSelector : FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal BoundStringSelector(FSharpFunc<int, string> Inner)
            {
                this.Inner = Inner;
            }

            /// <summary>
            /// Delegates straight to Inner. Calling it twice with the same int calls Inner twice.
            /// </summary>
            public override string Invoke(int arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Splits a curried string -&gt; int -&gt; string function into two stages. Applying a
        /// string returns a wrapper that waits for the int.
        /// </summary>
        internal sealed class CurriedStringFactory : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedStringFactory(FSharpFunc<string, FSharpFunc<int, string>> Inner)
            {
                this.Inner = Inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                // The string is applied once here. Every later int call reuses the resulting
                // closure instead of applying the string again.
                FSharpFunc<int, string> clo = Inner.Invoke(arg10);
                return new BoundStringSelector(clo);
            }
        }

        /// <summary>
        /// Looks up a latch-hold literal by id and turns it into an optional boolean atom.
        /// </summary>
        internal sealed class LatchHoldLookup : FSharpFunc<string, FSharpOption<VendorBoolTree>>
        {
            /// <summary>
            /// Maps an id to the literal name of its latch hold.
            /// </summary>
            public Dictionary<string, string> wLatchHold;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal LatchHoldLookup(Dictionary<string, string> wLatchHold)
            {
                this.wLatchHold = wLatchHold;
            }

            /// <summary>
            /// A hit gives Some(VBAtom(true, literal)). A miss gives None, which F# represents as
            /// null.
            /// </summary>
            public override FSharpOption<VendorBoolTree> Invoke(string pid)
            {
                string lit = null;
                if (wLatchHold.TryGetValue(pid, out lit))
                {
                    // The literal is wrapped as an atom with its flag set to true.
                    return FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(true, lit));
                }
                return null;
            }
        }

        /// <summary>
        /// Two-argument vbAnd combiner, so that fold and reduce helpers can pass both trees in one
        /// call.
        /// </summary>
        internal sealed class VbAndCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal static readonly VbAndCombiner Instance = new VbAndCombiner();

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.vbAnd(a, b);
            }
        }

        /// <summary>
        /// Behaves the same as VbAndCombiner, as another AND combiner over VendorBoolTree pairs.
        /// </summary>
        internal sealed class VbAndPairCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal static readonly VbAndPairCombiner Instance = new VbAndPairCombiner();

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.vbAnd(a, b);
            }
        }

        /// <summary>
        /// Like BoundStringSelector: forwards an int to an already partly applied string function.
        /// </summary>
        internal sealed class PartialStringSelector : FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal PartialStringSelector(FSharpFunc<int, string> Inner)
            {
                this.Inner = Inner;
            }

            public override string Invoke(int arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Like CurriedStringFactory: applies a string to a curried string -&gt; int -&gt; string
        /// function and wraps the result for the int stage.
        /// </summary>
        internal sealed class CurriedStringSelector : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedStringSelector(FSharpFunc<string, FSharpFunc<int, string>> Inner)
            {
                this.Inner = Inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> clo = Inner.Invoke(arg10);
                // The partial result is wrapped in PartialStringSelector, not BoundStringSelector.
                // Both forward the int the same way.
                return new PartialStringSelector(clo);
            }
        }

        /// <summary>
        /// Another vbAnd combiner with the same behavior as VbAndCombiner.
        /// </summary>
        internal sealed class VbAndAlternateCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal static readonly VbAndAlternateCombiner Instance = new VbAndAlternateCombiner();

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.vbAnd(a, b);
            }
        }

        /// <summary>
        /// Returns the site index (the int half) of a call entry.
        /// </summary>
        internal sealed class SortRankSelector : FSharpFunc<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>, int>
        {
            internal static readonly SortRankSelector Instance = new SortRankSelector();

            public override int Invoke(Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> tupledArg)
            {
                return tupledArg.Item1;
            }
        }

        /// <summary>
        /// Turns a group into the list of its entries' site indices, in list order. The group id is
        /// dropped.
        /// </summary>
        internal sealed class RankListProjection : FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, FSharpList<int>>
        {
            internal static readonly RankListProjection Instance = new RankListProjection();

            public override FSharpList<int> Invoke(Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>> tupledArg)
            {
                string item = tupledArg.Item1;
                FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> item2 = tupledArg.Item2;
                // If the group was sorted first, the returned indices follow that sorted order.
                return ListModule.Map(SortRankSelector.Instance, item2);
            }
        }

        /// <summary>
        /// Predicate that tests whether node cs can be reached from the fixed StartNode in the
        /// adjacency lists.
        /// </summary>
        internal sealed class DagAdjacencyProbe : FSharpFunc<int, bool>
        {
            /// <summary>
            /// Adjacency lists indexed by node number. Both StartNode and the tested node are taken
            /// as indices into this array.
            /// </summary>
            public List<int>[] dagAdj;

            public int StartNode;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal DagAdjacencyProbe(List<int>[] dagAdj, int StartNode)
            {
                this.dagAdj = dagAdj;
                this.StartNode = StartNode;
            }

            public override bool Invoke(int cs)
            {
                // Each call runs a fresh IsReachable search. No result is cached between calls.
                return VendorUserFbIr.IsReachable(dagAdj, StartNode, cs);
            }
        }

        /// <summary>
        /// Turns a work into a (bottom-up rank, Uid, Id) key. As a sort key this orders by rank
        /// ascending, then Uid, then Id.
        /// </summary>
        internal sealed class RankedWorkProjector : FSharpFunc<IrWork, Tuple<int, string, string>>
        {
            public Dictionary<string, int> callBottomUpRank;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RankedWorkProjector(Dictionary<string, int> callBottomUpRank)
            {
                this.callBottomUpRank = callBottomUpRank;
            }

            public override Tuple<int, string, string> Invoke(IrWork uw)
            {
                // Throws KeyNotFoundException if the work's Id has no entry in callBottomUpRank.
                return new Tuple<int, string, string>(callBottomUpRank[uw.Id], uw.Uid, uw.Id);
            }
        }

        /// <summary>
        /// Keeps a condition entry only when its depth field is not positive and its bool flag is
        /// false. For example, (0, false) gives true, (2, false) gives false, and (0, true) gives
        /// false.
        /// </summary>
        internal sealed class DepthGatedNegation : FSharpFunc<Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>>, bool>
        {
            internal static readonly DepthGatedNegation Instance = new DepthGatedNegation();

            public override bool Invoke(Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>> tupledArg)
            {
                IrWork item = tupledArg.Item1;
                IrCallSpec item2 = tupledArg.Item2;
                string item3 = tupledArg.Item3;
                string item4 = tupledArg.Item4;
                VendorBoolTree item5 = tupledArg.Item5;
                VendorBoolTree item6 = tupledArg.Item6;
                VendorBoolTree item7 = tupledArg.Item7;
                FSharpFunc<Unit, VendorBoolTree> item8 = tupledArg.Rest.Item1;
                FSharpFunc<Unit, VendorBoolTree> item9 = tupledArg.Rest.Item2;
                FSharpOption<string> item10 = tupledArg.Rest.Item3;
                int item11 = tupledArg.Rest.Item4;
                bool item12 = tupledArg.Rest.Item5;
                // A positive depth rejects the entry whatever the flag is.
                if (item11 > 0)
                {
                    return false;
                }
                // Reached only for depth zero or below. The result is then the flag negated.
                return !item12;
            }
        }

        /// <summary>
        /// Another two-argument vbAnd combiner, identical in behavior to VbAndCombiner.
        /// </summary>
        internal sealed class VbAndSecondCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal static readonly VbAndSecondCombiner Instance = new VbAndSecondCombiner();

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.vbAnd(a, b);
            }
        }

        /// <summary>
        /// Builds one condition from an entry as atom(true, fourth string) OR (sixth tree AND fifth
        /// tree). The arguments go to vbAnd in sixth-then-fifth order.
        /// </summary>
        internal sealed class BoolTreeOrAndCombiner : FSharpFunc<Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>>, VendorBoolTree>
        {
            internal static readonly BoolTreeOrAndCombiner Instance = new BoolTreeOrAndCombiner();

            public override VendorBoolTree Invoke(Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>> tupledArg)
            {
                IrWork item = tupledArg.Item1;
                IrCallSpec item2 = tupledArg.Item2;
                string item3 = tupledArg.Item3;
                string item4 = tupledArg.Item4;
                VendorBoolTree item5 = tupledArg.Item5;
                VendorBoolTree item6 = tupledArg.Item6;
                VendorBoolTree item7 = tupledArg.Item7;
                FSharpFunc<Unit, VendorBoolTree> item8 = tupledArg.Rest.Item1;
                FSharpFunc<Unit, VendorBoolTree> item9 = tupledArg.Rest.Item2;
                FSharpOption<string> item10 = tupledArg.Rest.Item3;
                int item11 = tupledArg.Rest.Item4;
                bool item12 = tupledArg.Rest.Item5;
                // The three trees in the seventh to ninth slots, the option, the depth and the
                // flag are not part of the result.
                return VendorUserFbIr.OrTrees(VendorBoolTree.NewVBAtom(true, item4), VendorUserFbIr.vbAnd(item6, item5));
            }
        }

        /// <summary>
        /// Filter that keeps the call entries whose call spec has a sensor input, as decided by
        /// ClosedInitialGuard.callHasSensorInput.
        /// </summary>
        internal sealed class SensorInputPredicate : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, bool>
        {
            internal static readonly SensorInputPredicate Instance = new SensorInputPredicate();

            public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
            {
                IrWork item = tupledArg.Item1;
                IrCallSpec item2 = tupledArg.Item2;
                IrWork item3 = tupledArg.Item3;
                IrWork item4 = tupledArg.Item4;
                string item5 = tupledArg.Item5;
                string item6 = tupledArg.Item6;
                string item7 = tupledArg.Item7;
                string item8 = tupledArg.Rest.Item1;
                string item9 = tupledArg.Rest.Item2;
                string item10 = tupledArg.Rest.Item3;
                // Only the IrCallSpec takes part. The works and strings in the tuple are ignored.
                return ClosedInitialGuard.callHasSensorInput(item2);
            }
        }

        /// <summary>
        /// Two-argument OrTrees combiner, for folding or reducing a list of trees into one
        /// disjunction.
        /// </summary>
        internal sealed class VbOrCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal static readonly VbOrCombiner Instance = new VbOrCombiner();

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.OrTrees(a, b);
            }
        }

        internal sealed partial class CallBoolTreeFunction : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, VendorBoolTree>
        {
            /// <summary>
            /// The constructor takes no arguments, so this instance captures no state of its own.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CallBoolTreeFunction()
            {
            }
        }
    }
}
