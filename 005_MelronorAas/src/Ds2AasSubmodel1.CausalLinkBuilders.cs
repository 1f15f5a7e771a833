/*
 * Builds lists of model nodes for works, entries and causal links as F# closure objects whose work
 * is put off until Invoke(null) is called. Most builders capture the work-uid dictionary, a system
 * instance name, a binding map and a flow name, and on Invoke resolve qualified endpoint names
 * into work uids and wrap each uid in WorkEndpoint, Entry or Causal nodes. FlowGroupNode first
 * expands bare array-work names into full index ranges and then links each endpoint group to the
 * next, while FlowBuilderList runs several such builders and joins their output. The remaining
 * classes are small folders, predicates and forwarding wrappers for curried string functions.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas {
    public static partial class Ds2AasSubmodel1 {
        internal sealed partial class ArgTernaryHolder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
            /// <summary>
            /// Stores the three-argument curried function that this holder forwards to.
            /// </summary>
            internal ArgTernaryHolder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies only the first argument to Inner and wraps the remaining two-argument
            /// function in ArgCurryWrapperTwo, so each partial application stays wrapped.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
                var next = Inner.Invoke(arg);
                return new ArgCurryWrapperTwo(next);
            }
        }

        /// <summary>
        /// Folder adding one binding to an accumulated binding map.
        /// </summary>
        internal sealed class MapAddFolder : OptimizedClosures.FSharpFunc<FSharpMap<string, int>, string, int, FSharpMap<string, int>> {
            internal MapAddFolder() {
            }
            /// <summary>
            /// Map.Add returns a new map and replaces the value of an existing key, so in a fold a
            /// later binding for the same name wins and acc itself is left unchanged.
            /// </summary>
            public override FSharpMap<string, int> Invoke(FSharpMap<string, int> acc, string k, int v) {
                return acc.Add(k, v);
            }
            /// <summary>
            /// The folder holds no state, so one shared instance serves every fold.
            /// </summary>
            internal static readonly MapAddFolder Instance = new MapAddFolder();
        }

        /// <summary>
        /// Stateless thunk that yields an empty node list each time it is invoked.
        /// </summary>
        internal sealed class EmptyNodeListFactory : FSharpFunc<Unit, FSharpList<ModelNode>> {
            internal EmptyNodeListFactory() {
            }
            public override FSharpList<ModelNode> Invoke(Unit unitVar) {
                return FSharpList<ModelNode>.Empty;
            }
            internal static readonly EmptyNodeListFactory Instance = new EmptyNodeListFactory();
        }

        /// <summary>
        /// Builds a 'Work' node with its initial state and array fields, followed by its statements.
        /// </summary>
        internal sealed class WorkBodyNode : FSharpFunc<Unit, FSharpList<ModelNode>> {
            /// <summary>
            /// Becomes the boolean InitialFinished field of the Work node.
            /// </summary>
            public bool isFinished;
            public string wInstName;
            /// <summary>
            /// Extra name/value fields that follow InitialFinished on the Work node, kept in their
            /// own order.
            /// </summary>
            public FSharpList<Tuple<string, ModelValue>> arrFields;
            public string wUid;
            /// <summary>
            /// Deferred producer of the work's statement nodes; it runs again on every Invoke.
            /// </summary>
            public FSharpFunc<Unit, FSharpList<ModelNode>> stmtBuilder;
            internal WorkBodyNode(bool isFinished, string wInstName, FSharpList<Tuple<string, ModelValue>> arrFields, string wUid, FSharpFunc<Unit, FSharpList<ModelNode>> stmtBuilder) {
                this.isFinished = isFinished;
                this.wInstName = wInstName;
                this.arrFields = arrFields;
                this.wUid = wUid;
                this.stmtBuilder = stmtBuilder;
            }
            public override FSharpList<ModelNode> Invoke(Unit unitVar) {
                // Statements are rebuilt on each call, so invoking this builder twice produces
                // fresh statement nodes both times.
                var stmts   = stmtBuilder.Invoke(null);
                // InitialFinished always comes first; for example arrFields [("Dims", v)] gives
                // the field list [InitialFinished, Dims] after the append below.
                var fields  = FSharpList<Tuple<string, ModelValue>>.Cons(
                    Tuple.Create("InitialFinished", ModelValue.NewMBool(isFinished)),
                    FSharpList<Tuple<string, ModelValue>>.Empty);
                var work    = mkNamed("Work", wUid, wInstName, ListModule.Append(fields, arrFields));
                // The result always holds exactly one node, the one that ordered makes from the
                // Work node, its statements and workLists.
                return FSharpList<ModelNode>.Cons(ordered(work, stmts, workLists), FSharpList<ModelNode>.Empty);
            }
        }

        /// <summary>
        /// Tag is the zero-based case number of the AstIndexArg union in declaration order, so this
        /// matches the third declared case.
        /// </summary>
        internal sealed class TagTwoPredicate : FSharpFunc<AstIndexArg, bool> {
            internal TagTwoPredicate() {
            }
            public override bool Invoke(AstIndexArg arg) {
                return arg.Tag == 2;
            }
            internal static readonly TagTwoPredicate Instance = new TagTwoPredicate();
        }

        internal sealed class SegmentHasTagTwoPredicate : FSharpFunc<QuerySegment, bool> {
            internal SegmentHasTagTwoPredicate() {
            }
            public override bool Invoke(QuerySegment seg) {
                // True when any index argument of the segment has tag 2; a segment with no indices
                // gives false, because Exists over an empty list is false.
                return ListModule.Exists<AstIndexArg>(TagTwoPredicate.Instance, seg.SegmentIndices);
            }
            internal static readonly SegmentHasTagTwoPredicate Instance = new SegmentHasTagTwoPredicate();
        }

        /// <summary>
        /// Links each resolved work instance to its successor by a 'Causal' node.
        /// </summary>
        internal sealed class CausalLinkBuilder : FSharpFunc<Unit, FSharpList<ModelNode>> {
            /// <summary>
            /// Keyed by a three-string tuple with work uids as values; it is passed to name
            /// resolution unchanged.
            /// </summary>
            public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
            public string sysInstName;
            public FSharpMap<string, int> sysBindings;
            public string flowName;
            public AstEndpointItem item;
            internal CausalLinkBuilder(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpMap<string, int> sysBindings, string flowName, AstEndpointItem item) {
                this.workUidBySysFlowName = workUidBySysFlowName;
                this.sysInstName = sysInstName;
                this.sysBindings = sysBindings;
                this.flowName = flowName;
                this.item = item;
            }
            public override FSharpList<ModelNode> Invoke(Unit unitVar) {
                // Rvelteria is always scoped to this flow by passing the flow name as Some; the
                // resulting array order decides which work becomes source and which target.
                var workUids = ResolveWorkQualifiedName(workUidBySysFlowName, sysInstName, FSharpOption<string>.Some(flowName), item.QNameSegments, sysBindings);

                // Every endpoint made here has Drop fixed to false, while WorkEndpointMapper
                // copies the item's own DropFlag.
                ModelNode endpoint(string uid) =>
                    mkNode("WorkEndpoint", null, ListModule.OfArray(new[] {
                        Tuple.Create("WorkRef", ModelValue.NewMRef(uid)),
                        Tuple.Create("Drop", ModelValue.NewMBool(false))
                    }));

                var links = new List<ModelNode>();
                // Walks neighbouring pairs: resolved uids [a, b, c] give a => b and b => c, and a
                // result of one or zero uids gives no link, because Length - 1 is then zero or
                // less.
                for (int h = 0; h < workUids.Length - 1; h++) {
                    // Each Causal node carries exactly one source endpoint and one target
                    // endpoint.
                    var sources = FSharpList<ModelNode>.Cons(endpoint(workUids[h]), FSharpList<ModelNode>.Empty);
                    var targets = FSharpList<ModelNode>.Cons(endpoint(workUids[h + 1]), FSharpList<ModelNode>.Empty);
                    links.Add(mkNode("Causal", null, ListModule.OfArray(new[] {
                        Tuple.Create("Operator", ModelValue.NewMString("=>")),
                        Tuple.Create("Sources", ModelValue.NewMNodeList(sources)),
                        Tuple.Create("Targets", ModelValue.NewMNodeList(targets))
                    })));
                }
                // Links keep the pair order of the resolved uids.
                return ListModule.OfSeq(links);
            }
        }

        /// <summary>
        /// Emits one 'Entry' node per resolved work instance.
        /// </summary>
        internal sealed class EndpointNode : FSharpFunc<Unit, FSharpList<ModelNode>> {
            public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
            public string sysInstName;
            public FSharpMap<string, int> sysBindings;
            public string flowName;
            public AstEndpointItem item;
            internal EndpointNode(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpMap<string, int> sysBindings, string flowName, AstEndpointItem item) {
                this.workUidBySysFlowName = workUidBySysFlowName;
                this.sysInstName = sysInstName;
                this.sysBindings = sysBindings;
                this.flowName = flowName;
                this.item = item;
            }
            public override FSharpList<ModelNode> Invoke(Unit unitVar) {
                // Resolves the item exactly as CausalLinkBuilder does, but the uids are not
                // paired.
                var workUids = ResolveWorkQualifiedName(workUidBySysFlowName, sysInstName, FSharpOption<string>.Some(flowName), item.QNameSegments, sysBindings);
                var entries  = new List<ModelNode>();
                // One Entry is emitted per resolved uid in rvelteria order; if rvelteria returns
                // nothing, no Entry is produced for this item.
                foreach (var uid in workUids) {
                    // An Entry carries only a WorkRef field and has no Drop flag.
                    entries.Add(mkNode("Entry", null, FSharpList<Tuple<string, ModelValue>>.Cons(
                        Tuple.Create("WorkRef", ModelValue.NewMRef(uid)),
                        FSharpList<Tuple<string, ModelValue>>.Empty)));
                }
                return ListModule.OfSeq(entries);
            }
        }

        internal sealed partial class ChainListBuilder : FSharpFunc<Unit, FSharpList<ModelNode>> {
            public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
            public string sysInstName;
            public FSharpMap<string, int> sysBindings;
            public string flowName;
            /// <summary>
            /// Each inner list is one qualified name given as its segments, in the order they
            /// appear in the chain.
            /// </summary>
            public FSharpList<FSharpList<QuerySegment>> chainList;
            internal ChainListBuilder(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpMap<string, int> sysBindings, string flowName, FSharpList<FSharpList<QuerySegment>> chainList) {
                this.workUidBySysFlowName = workUidBySysFlowName;
                this.sysInstName = sysInstName;
                this.sysBindings = sysBindings;
                this.flowName = flowName;
                this.chainList = chainList;
            }
            /// <summary>"A &lt;|&gt; B &lt;|&gt; C" links each neighbouring pair of the chain.</summary>
            public override FSharpList<ModelNode> Invoke(Unit unitVar)
            {
                var links = new List<ModelNode>();
                FSharpList<FSharpList<QuerySegment>> rest = this.chainList;
                // Runs while at least two names remain: for [A, B, C] it visits (A, B) and (B, C),
                // and a chain of zero or one names yields no links, because the tail of the empty
                // list is null.
                while (rest.TailOrNull != null && rest.TailOrNull.TailOrNull != null)
                {
                    // Each pair is built at once by CausalPairThunk, so every pair adds exactly
                    // one node.
                    links.Add(new CausalPairThunk(workUidBySysFlowName, sysInstName, sysBindings, rest.Head, rest.TailOrNull.Head).Invoke(null));
                    // Advancing by one makes each middle name the target of one pair and the
                    // source of the next.
                    rest = rest.TailOrNull;
                }
                return ListModule.OfSeq(links);
            }
        }

        /// <summary>
        /// Tests whether a (name, value) pair carries the given name.
        /// </summary>
        internal sealed class SymbolMatcher : FSharpFunc<Tuple<string, int>, bool> {
            public string Symbol;
            internal SymbolMatcher(string symbol) {
                this.Symbol = symbol;
            }
            public override bool Invoke(Tuple<string, int> tupledArg) {
                // string.Equals compares ordinally and treats two nulls as equal.
                return string.Equals(tupledArg.Item1, Symbol);
            }
        }

        /// <summary>
        /// Same fold step as MapAddFolder: a later binding with the same key overrides the earlier
        /// one.
        /// </summary>
        internal sealed class BindingAddFolder : OptimizedClosures.FSharpFunc<FSharpMap<string, int>, string, int, FSharpMap<string, int>> {
            internal BindingAddFolder() {
            }
            public override FSharpMap<string, int> Invoke(FSharpMap<string, int> acc, string k, int v) {
                return acc.Add(k, v);
            }
            internal static readonly BindingAddFolder Instance = new BindingAddFolder();
        }

        /// <summary>
        /// Overlays the bindings of one entry onto the system bindings.
        /// </summary>
        internal sealed class BindingsFoldMapper : FSharpFunc<Tuple<FSharpList<int>, string, FSharpMap<string, int>>, FSharpMap<string, int>> {
            public FSharpMap<string, int> sysBindings;
            internal BindingsFoldMapper(FSharpMap<string, int> sysBindings) {
                this.sysBindings = sysBindings;
            }
            /// <summary>
            /// The result depends only on Item3 and sysBindings; for example, system {i=1} with
            /// entry bindings {i=2, j=3} gives {i=2, j=3}.
            /// </summary>
            public override FSharpMap<string, int> Invoke(Tuple<FSharpList<int>, string, FSharpMap<string, int>> tupledArg) {
                var bindings = tupledArg.Item3;
                return MapModule.Fold<string, int, FSharpMap<string, int>>(BindingAddFolder.Instance, sysBindings, bindings);
            }
        }

        /// <summary>
        /// Wraps one resolved uid in a WorkEndpoint, so every uid expanded from one endpoint item
        /// shares that item's Drop flag.
        /// </summary>
        internal sealed class WorkEndpointMapper : FSharpFunc<string, ModelNode> {
            public AstEndpointItem Endpoint;
            internal WorkEndpointMapper(AstEndpointItem endpoint) {
                this.Endpoint = endpoint;
            }
            public override ModelNode Invoke(string u) {
                return mkNode("WorkEndpoint", null, ListModule.OfArray(new[] {
                    Tuple.Create("WorkRef", ModelValue.NewMRef(u)),
                    Tuple.Create("Drop", ModelValue.NewMBool(Endpoint.DropFlag))
                }));
            }
        }

        internal sealed class EndpointNodeMapper : FSharpFunc<AstEndpointItem, FSharpList<ModelNode>> {
            public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
            public string sysInstName;
            public string flowName;
            /// <summary>
            /// Binding map used to resolve names; per the comment below it can include per-entry
            /// overlays.
            /// </summary>
            public FSharpMap<string, int> symEnv;
            internal EndpointNodeMapper(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, string flowName, FSharpMap<string, int> symEnv) {
                this.workUidBySysFlowName = workUidBySysFlowName;
                this.sysInstName = sysInstName;
                this.flowName = flowName;
                this.symEnv = symEnv;
            }
            public override FSharpList<ModelNode> Invoke(AstEndpointItem it) {
                // Rvelteria here uses symEnv rather than the raw system bindings, so per-entry
                // bindings overlaid by BindingsFoldMapper take part in resolving the name.
                var workUids = ResolveWorkQualifiedName(workUidBySysFlowName, sysInstName, FSharpOption<string>.Some(flowName), it.QNameSegments, symEnv);
                // Gives one WorkEndpoint per resolved uid, in resolution order; an empty
                // resolution gives an empty list.
                return ListModule.Map<string, ModelNode>(new WorkEndpointMapper(it), workUids);
            }
        }

        internal sealed partial class FlowGroupNode : FSharpFunc<Unit, FSharpList<ModelNode>> {
            public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
            /// <summary>
            /// Keyed by (system instance, flow, bare work name); a hit marks the name as an array
            /// work and supplies its dimensions.
            /// </summary>
            public Dictionary<Tuple<string, string, string>, FSharpList<AstDim>> workArrayDimsBySysFlowBase;
            public string sysInstName;
            public FSharpMap<string, int> sysBindings;
            public string flowName;
            /// <summary>
            /// Endpoint items to the left of the first operator.
            /// </summary>
            public FSharpList<AstEndpointItem> firstEp;
            /// <summary>
            /// Pairs of operator text and the endpoint items that follow it, in source order.
            /// </summary>
            public FSharpList<Tuple<string, FSharpList<AstEndpointItem>>> hopList;
            internal FlowGroupNode(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, Dictionary<Tuple<string, string, string>, FSharpList<AstDim>> workArrayDimsBySysFlowBase, string sysInstName, FSharpMap<string, int> sysBindings, string flowName, FSharpList<AstEndpointItem> firstEp, FSharpList<Tuple<string, FSharpList<AstEndpointItem>>> hopList) {
                this.workUidBySysFlowName = workUidBySysFlowName;
                this.workArrayDimsBySysFlowBase = workArrayDimsBySysFlowBase;
                this.sysInstName = sysInstName;
                this.sysBindings = sysBindings;
                this.flowName = flowName;
                this.firstEp = firstEp;
                this.hopList = hopList;
            }
            /// <summary>
            /// "A op1 B op2 C" gives one Causal node per hop, each from the previous endpoint items to the
            /// hop's items.
            /// </summary>
            public override FSharpList<ModelNode> Invoke(Unit unitVar)
            {
                var links = new List<ModelNode>();
                // Expansion runs before linking, so a bare array name becomes full index ranges on
                // both the source and the target side.
                FSharpList<AstEndpointItem> prev = ExpandArrayNames(this.firstEp);
                foreach (var hop in this.hopList)
                {
                    FSharpList<AstEndpointItem> next = ExpandArrayNames(hop.Item2);
                    // Links the previous group to this hop's group under the hop's operator; with
                    // no hops the result is empty even though firstEp was expanded.
                    links.Add(new CausalNodeThunk(workUidBySysFlowName, sysInstName, sysBindings, next, hop.Item1, prev).Invoke(null));
                    // Passing next on as prev makes B in "A op1 B op2 C" the target of op1 and the
                    // source of op2.
                    prev = next;
                }
                return ListModule.OfSeq(links);
            }

            /// <summary>The bare name of an array work of this flow stands for all its elements: each dimension 1..size.</summary>
            private FSharpList<AstEndpointItem> ExpandArrayNames(FSharpList<AstEndpointItem> items)
            {
                var expanded = new List<AstEndpointItem>();
                foreach (AstEndpointItem it in items)
                {
                    // Head is read before the length check, so every item must have at least one
                    // segment.
                    QuerySegment seg = it.QNameSegments.Head;
                    // Only a single-segment name without indices that is found for this system and
                    // flow is expanded; qualified or already-indexed names pass through unchanged.
                    if (it.QNameSegments.Length == 1 && seg.SegmentIndices.IsEmpty && workArrayDimsBySysFlowBase.TryGetValue(Tuple.Create(sysInstName, flowName, seg.SegmentName), out FSharpList<AstDim> dims))
                    {
                        var ranges = new List<AstIndexArg>();
                        // One range per dimension, in dimension order; dimensions of sizes 3 and 2
                        // give ranges (1, 3) and (1, 2).
                        foreach (AstDim d in dims) ranges.Add(AstIndexArg.NewIdxRange(1, d.Size));
                        // The new item keeps the original DropFlag and swaps in the segment with
                        // the same name plus the ranges.
                        expanded.Add(new AstEndpointItem(it.DropFlag, FSharpList<QuerySegment>.Cons(new QuerySegment(seg.SegmentName, ListModule.OfSeq(ranges)), FSharpList<QuerySegment>.Empty)));
                    }
                    else expanded.Add(it);
                }
                return ListModule.OfSeq(expanded);
            }
        }

        internal sealed partial class FlowBuilderList : FSharpFunc<Unit, FSharpList<ModelNode>> {
            /// <summary>
            /// Builders run in list order, each of them once per Invoke.
            /// </summary>
            public List<FSharpFunc<Unit, FSharpList<ModelNode>>> flowBuilders;
            internal FlowBuilderList(List<FSharpFunc<Unit, FSharpList<ModelNode>>> flowBuilders) {
                this.flowBuilders = flowBuilders;
            }
            public override FSharpList<ModelNode> Invoke(Unit unitVar)
            {
                var all = new List<ModelNode>();
                foreach (var b in this.flowBuilders)
                {
                    // Outputs are appended in builder order, so the combined list keeps each
                    // flow's nodes together.
                    all.AddRange(b.Invoke(null));
                }
                return ListModule.OfSeq(all);
            }
        }

        internal sealed class StringFuncWrapper4 : FSharpFunc<string, string> {
            public FSharpFunc<string, string> Inner;
            internal StringFuncWrapper4(FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }
            /// <summary>
            /// Forwards the argument to Inner unchanged.
            /// </summary>
            public override string Invoke(string arg) {
                return Inner.Invoke(arg);
            }
        }

        internal sealed class CurriedStringWrapper2 : FSharpFunc<string, FSharpFunc<string, string>> {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            internal CurriedStringWrapper2(FSharpFunc<string, FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the first argument and wraps the remaining one-argument function in
            /// StringFuncWrapper4.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg) {
                var next = Inner.Invoke(arg);
                return new StringFuncWrapper4(next);
            }
        }

        internal sealed class CurriedStringClosureAlt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
            internal CurriedStringClosureAlt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the first of three arguments and wraps the rest in CurriedStringWrapper2.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
                var next = Inner.Invoke(arg);
                return new CurriedStringWrapper2(next);
            }
        }

        internal sealed class ConstantNodeThunk : FSharpFunc<Unit, ModelNode> {
            public ModelNode vNode;
            internal ConstantNodeThunk(ModelNode vNode) {
                this.vNode = vNode;
            }
            /// <summary>
            /// Returns the same captured node reference on every call.
            /// </summary>
            public override ModelNode Invoke(Unit unitVar) {
                return vNode;
            }
        }

        internal sealed class StringFuncWrapperAlt : FSharpFunc<string, string> {
            public FSharpFunc<string, string> Inner;
            internal StringFuncWrapperAlt(FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }
            public override string Invoke(string arg) {
                // Forwards the argument to Inner unchanged.
                return Inner.Invoke(arg);
            }
        }

        internal sealed class CurriedStringWrapperAlt : FSharpFunc<string, FSharpFunc<string, string>> {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            internal CurriedStringWrapperAlt(FSharpFunc<string, FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }
            public override FSharpFunc<string, string> Invoke(string arg) {
                // Applies the first argument and wraps the remaining one-argument function in
                // StringFuncWrapperAlt.
                var next = Inner.Invoke(arg);
                return new StringFuncWrapperAlt(next);
            }
        }
    }
}
