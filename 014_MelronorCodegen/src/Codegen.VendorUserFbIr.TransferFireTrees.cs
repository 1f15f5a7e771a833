/*
 * Closure objects used to work out which edge groups in the vendor user function block IR are
 * transfers, which works they touch, and the boolean fire trees attached to them. Edge-group
 * predicates and the source-ref collector test IsTransfer, IsExplicitReset and endpoint refs
 * against a captured IrWork or ref string, while endpoint predicates test Role and membership in
 * captured maps. Call-spec closures parse IoSpecs, test for inputs and sensor trees, and resolve a
 * contact. CollectFireTrees and the Or/And combiners gather and merge VendorBoolTree values.
 * Dictionaries and maps are captured into fields at construction and only read here.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        internal sealed partial class SortedSourceRefs : FSharpFunc<IrEdgeGroup, FSharpOption<Tuple<IrEdgeGroup, FSharpList<string>>>>
        {
            /// <summary>
            /// Returns None when the edge group has no qualifying source refs, so an
            /// Option-choosing caller drops the group; otherwise it pairs the group with its refs.
            /// </summary>
            public override FSharpOption<Tuple<IrEdgeGroup, FSharpList<string>>> Invoke(IrEdgeGroup ed)
            {
                // Keeps the sources that pass NonOriginTokenEndpointFilter, built from wTokenRoot
                // and workById, then projects each to a string with EndpointRefSelector5. Distinct
                // removes repeats and the result is sorted with OrdinalStringComparer, so two
                // sources naming the same ref yield one entry in a stable order.
                var refs = ListModule.SortWith<string>(VendorUserFbIr.OrdinalStringComparer.Instance, ListModule.Distinct<string>(ListModule.Map<EndpointItem, string>(VendorUserFbIr.EndpointRefSelector5.Instance, ListModule.Filter<EndpointItem>(new VendorUserFbIr.NonOriginTokenEndpointFilter(wTokenRoot, workById), @ed.Sources))));
                // An F# list is empty exactly when TailOrNull is null, so this is the empty-list
                // test.
                if (refs.TailOrNull == null)
                {
                    // A null FSharpOption is None.
                    return null;
                }
                return FSharpOption<Tuple<IrEdgeGroup, FSharpList<string>>>.Some(new Tuple<IrEdgeGroup, FSharpList<string>>(ed, refs));
            }
        }

        /// <summary>
        /// Endpoint predicate that holds when the endpoint's Ref equals the captured work's Id.
        /// </summary>
        [Serializable]
        internal sealed class MatchesWorkRef : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// The work whose Id is compared; captured once and reused for every endpoint tested.
            /// </summary>
            public IrWork Work;
            [System.Diagnostics.DebuggerNonUserCode]
            internal MatchesWorkRef(IrWork w)
            {
                this.Work = w;
            }
            public override bool Invoke(EndpointItem t)
            {
                // Static string.Equals compares ordinally and returns true when both sides are
                // null.
                return string.Equals(t.Ref, this.Work.Id);
            }
        }

        /// <summary>
        /// Edge-group predicate for transfer groups that list the captured work among their
        /// targets.
        /// </summary>
        [Serializable]
        internal sealed class HasTransferTarget : FSharpFunc<IrEdgeGroup, bool>
        {
            public IrWork Work;
            [System.Diagnostics.DebuggerNonUserCode]
            internal HasTransferTarget(IrWork w)
            {
                this.Work = w;
            }
            public override bool Invoke(IrEdgeGroup ed)
            {
                // IsTransfer is checked first, so targets of non-transfer groups are never
                // scanned.
                return @ed.IsTransfer && ListModule.Exists<EndpointItem>(new VendorUserFbIr.MatchesWorkRef(this.Work), @ed.Targets);
            }
        }

        /// <summary>
        /// Edge-group predicate that is true for every group whose IsTransfer flag is false.
        /// </summary>
        [Serializable]
        internal sealed class IsNonTransfer : FSharpFunc<IrEdgeGroup, bool>
        {
            /// <summary>
            /// Stateless, so a single shared instance serves every call.
            /// </summary>
            internal static readonly IsNonTransfer Instance = new IsNonTransfer();
            internal IsNonTransfer() { }
            public override bool Invoke(IrEdgeGroup ed)
            {
                return !@ed.IsTransfer;
            }
        }

        /// <summary>
        /// Adapts ResolveTokenRoot to a one-argument function over a source id, fixing the two
        /// token dictionaries so it can be passed to list mapping functions.
        /// </summary>
        [Serializable]
        internal sealed class ResolveSourceToken : FSharpFunc<string, string>
        {
            public Dictionary<string, string> wTokenRoot;
            public Dictionary<string, string> tokSnapSym;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ResolveSourceToken(Dictionary<string, string> wTokenRoot, Dictionary<string, string> tokSnapSym)
            {
                this.wTokenRoot = wTokenRoot;
                this.tokSnapSym = tokSnapSym;
            }
            public override string Invoke(string srcId)
            {
                // The result for a given srcId is whatever ResolveTokenRoot returns; this wrapper
                // adds no lookup or fallback of its own.
                return VendorUserFbIr.ResolveTokenRoot(this.wTokenRoot, this.tokSnapSym, srcId);
            }
        }

        /// <summary>
        /// Same shape as ResolveSourceToken, but over the spec dictionaries, and it returns an
        /// option, so callers can drop ids that have no spec.
        /// </summary>
        [Serializable]
        internal sealed class ResolveSpecToken : FSharpFunc<string, FSharpOption<string>>
        {
            public Dictionary<string, string> wTokenSpec;
            public Dictionary<string, string> tokSpecSnapSym;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ResolveSpecToken(Dictionary<string, string> wTokenSpec, Dictionary<string, string> tokSpecSnapSym)
            {
                this.wTokenSpec = wTokenSpec;
                this.tokSpecSnapSym = tokSpecSnapSym;
            }
            public override FSharpOption<string> Invoke(string srcId)
            {
                // A None from TryResolveTokenSpec passes straight through to the caller.
                return VendorUserFbIr.TryResolveTokenSpec(this.wTokenSpec, this.tokSpecSnapSym, srcId);
            }
        }

        /// <summary>
        /// Endpoint predicate keeping endpoints that are not in the exit role and whose Ref is a
        /// key of workById.
        /// </summary>
        [Serializable]
        internal sealed class NonExitWorkRefFilter : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, IrWork> workById;
            [System.Diagnostics.DebuggerNonUserCode]
            internal NonExitWorkRefFilter(FSharpMap<string, IrWork> workById)
            {
                this.workById = workById;
            }
            public override bool Invoke(EndpointItem t)
            {
                // The role test runs first; an exit-role endpoint yields false without a map
                // lookup.
                return !@t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer) ? this.workById.ContainsKey(t.Ref) : false;
            }
        }

        /// <summary>
        /// Wraps the second stage of a curried string-to-string-to-string function so it can be
        /// returned as a separate closure object.
        /// </summary>
        [Serializable]
        internal sealed class ComposedStringFunc : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ComposedStringFunc(FSharpFunc<string, string> clo2)
            {
                this.InnerFunc = clo2;
            }
            /// <summary>
            /// Applies the stored second-stage function to the second argument.
            /// </summary>
            public override string Invoke(string arg20)
            {
                return this.InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried two-string function wrapper: calling it with a then b gives OuterFunc(a)(b), the
        /// first argument fixing the closure that later takes the second.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
            [System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.OuterFunc = clo1;
            }
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                // The first argument is applied now, and the returned function is wrapped so the
                // second argument can be supplied later.
                var clo = this.OuterFunc.Invoke(arg10);
                return new VendorUserFbIr.ComposedStringFunc(clo);
            }
        }

        /// <summary>
        /// Second-stage wrapper for a curried string-then-int function that produces a string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringFunc2 : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringFunc2(FSharpFunc<int, string> clo2)
            {
                this.InnerFunc = clo2;
            }
            public override string Invoke(int arg20)
            {
                return this.InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Same currying pattern as CurriedStringFunc, except the second argument is an int.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringIntFunc : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;
            [System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringIntFunc(FSharpFunc<string, FSharpFunc<int, string>> clo1)
            {
                this.OuterFunc = clo1;
            }
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                // Applying the string first yields the int-taking closure that IntToStringFunc2
                // wraps.
                var clo = this.OuterFunc.Invoke(arg10);
                return new VendorUserFbIr.IntToStringFunc2(clo);
            }
        }

        /// <summary>
        /// Carries the same test as NonExitWorkRefFilter: not exit role and Ref present in
        /// workById.
        /// </summary>
        [Serializable]
        internal sealed class NonExitWorkRefCheck : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, IrWork> workById;
            [System.Diagnostics.DebuggerNonUserCode]
            internal NonExitWorkRefCheck(FSharpMap<string, IrWork> workById)
            {
                this.workById = workById;
            }
            public override bool Invoke(EndpointItem t)
            {
                return !@t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer) ? this.workById.ContainsKey(t.Ref) : false;
            }
        }

        /// <summary>
        /// Source-side match: true when the source endpoint's Ref is the captured work's Id.
        /// </summary>
        [Serializable]
        internal sealed class MatchesWorkSource : FSharpFunc<EndpointItem, bool>
        {
            public IrWork Work;
            [System.Diagnostics.DebuggerNonUserCode]
            internal MatchesWorkSource(IrWork w)
            {
                this.Work = w;
            }
            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, this.Work.Id);
            }
        }

        /// <summary>
        /// Target-side counterpart of MatchesWorkSource, used for the Targets list.
        /// </summary>
        [Serializable]
        internal sealed class MatchesWorkTarget : FSharpFunc<EndpointItem, bool>
        {
            public IrWork Work;
            [System.Diagnostics.DebuggerNonUserCode]
            internal MatchesWorkTarget(IrWork w)
            {
                this.Work = w;
            }
            public override bool Invoke(EndpointItem t)
            {
                return string.Equals(t.Ref, this.Work.Id);
            }
        }

        /// <summary>
        /// Edge-group predicate for transfers that are not explicit resets and that name the
        /// captured work as a source or as a target.
        /// </summary>
        [Serializable]
        internal sealed class TransferTouchesWork : FSharpFunc<IrEdgeGroup, bool>
        {
            public IrWork Work;
            [System.Diagnostics.DebuggerNonUserCode]
            internal TransferTouchesWork(IrWork w)
            {
                this.Work = w;
            }
            public override bool Invoke(IrEdgeGroup ed)
            {
                // Groups that are not transfers, or are explicit resets, give false without
                // scanning endpoints; otherwise sources are scanned first and targets only if no
                // source matches.
                return !(@ed.IsTransfer && !@ed.IsExplicitReset) ? false : ListModule.Exists<EndpointItem>(new VendorUserFbIr.MatchesWorkSource(this.Work), @ed.Sources) || ListModule.Exists<EndpointItem>(new VendorUserFbIr.MatchesWorkTarget(this.Work), @ed.Targets);
            }
        }

        /// <summary>
        /// Maps an eight-part call tuple to the call spec paired with its parsed IO summary; every
        /// other tuple member is ignored.
        /// </summary>
        [Serializable]
        internal sealed class ParseCallIo : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, Tuple<IrCallSpec, ParsedIoSummary>>
        {
            internal static readonly ParseCallIo Instance = new ParseCallIo();
            internal ParseCallIo() { }
            public override Tuple<IrCallSpec, ParsedIoSummary> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
            {
                // Item2 is the IrCallSpec; only its IoSpecs are parsed.
                var c = tupledArg.Item2;
                return new Tuple<IrCallSpec, ParsedIoSummary>(c, StructuredIoSpec.parseSpecs(c.IoSpecs));
            }
        }

        /// <summary>
        /// Call predicate that is true when the parsed summary lists no inputs.
        /// </summary>
        [Serializable]
        internal sealed class HasNoInputs : FSharpFunc<Tuple<IrCallSpec, ParsedIoSummary>, bool>
        {
            internal static readonly HasNoInputs Instance = new HasNoInputs();
            internal HasNoInputs() { }
            public override bool Invoke(Tuple<IrCallSpec, ParsedIoSummary> tupledArg)
            {
                var asum = tupledArg.Item2;
                // An empty Inputs list means the call has nothing to read.
                return asum.Inputs.TailOrNull == null;
            }
        }

        /// <summary>
        /// Call predicate that is true only when the call has at least one input and a call-level
        /// sensor tree is registered under its CallId.
        /// </summary>
        [Serializable]
        internal sealed class HasSensorTree : FSharpFunc<Tuple<IrCallSpec, ParsedIoSummary>, bool>
        {
            public Dictionary<string, VendorBoolTree> callLevelSensorTree;
            [System.Diagnostics.DebuggerNonUserCode]
            internal HasSensorTree(Dictionary<string, VendorBoolTree> callLevelSensorTree)
            {
                this.callLevelSensorTree = callLevelSensorTree;
            }
            public override bool Invoke(Tuple<IrCallSpec, ParsedIoSummary> tupledArg)
            {
                var c = tupledArg.Item1;
                var asum = tupledArg.Item2;
                // A call with no inputs is rejected before the dictionary is consulted, so it
                // never counts as having a sensor tree.
                if (asum.Inputs.TailOrNull == null)
                {
                    return false;
                }
                // Lookup is by CallId only; the contents of the tree are not examined.
                return this.callLevelSensorTree.ContainsKey(c.CallId);
            }
        }

        /// <summary>
        /// Picks the contact for a call and pairs it with the call's parsed inputs.
        /// </summary>
        [Serializable]
        internal sealed class ResolveContact : FSharpFunc<Tuple<IrCallSpec, ParsedIoSummary>, Tuple<string, FSharpList<AstInputSpec>>>
        {
            internal static readonly ResolveContact Instance = new ResolveContact();
            internal ResolveContact() { }
            public override Tuple<string, FSharpList<AstInputSpec>> Invoke(Tuple<IrCallSpec, ParsedIoSummary> tupledArg)
            {
                var c = tupledArg.Item1;
                var asum = tupledArg.Item2;
                // A null FSharpOption is None, so the call spec's own ContactOpt wins and the
                // parsed summary's contact is used only when the call gives none.
                var contactOpt = c.ContactOpt ?? asum.ContactOpt;
                // With neither source set the contact defaults to "no"; for example, call None and
                // summary Some "nc" gives "nc", while both None gives "no".
                var contact = contactOpt != null ? contactOpt.Value : "no";
                return new Tuple<string, FSharpList<AstInputSpec>>(contact, asum.Inputs);
            }
        }

        /// <summary>
        /// Per-target chooser, bound to one edge group, that yields that group's fire tree for
        /// exit-role targets.
        /// </summary>
        [Serializable]
        internal sealed class ExitEdgeFireLookup : FSharpFunc<EndpointItem, FSharpOption<VendorBoolTree>>
        {
            public Dictionary<int, VendorBoolTree> edgeFireTree;
            public FSharpMap<string, int> orderIndex;
            public FSharpMap<string, Tuple<string, string>> hasTokSymLookup;
            /// <summary>
            /// Passed through to RewriteTokenAtoms together with orderIndex and hasTokSymLookup.
            /// </summary>
            public int uIdx;
            public IrEdgeGroup EdgeGroup;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ExitEdgeFireLookup(Dictionary<int, VendorBoolTree> edgeFireTree, FSharpMap<string, int> orderIndex, FSharpMap<string, Tuple<string, string>> hasTokSymLookup, int uIdx, IrEdgeGroup ed)
            {
                this.edgeFireTree = edgeFireTree;
                this.orderIndex = orderIndex;
                this.hasTokSymLookup = hasTokSymLookup;
                this.uIdx = uIdx;
                this.EdgeGroup = ed;
            }
            public override FSharpOption<VendorBoolTree> Invoke(EndpointItem t)
            {
                // Targets not in the exit role give None and are dropped by the surrounding
                // Choose.
                if (!@t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
                {
                    return null;
                }
                else
                {
                    VendorBoolTree tree = null;
                    // The tree is looked up by the group's EdgeIndex, not by the target, so every
                    // exit target of the same group yields the same rewritten tree; a group with
                    // no entry gives None.
                    return this.edgeFireTree.TryGetValue(this.EdgeGroup.EdgeIndex, out tree) ? FSharpOption<VendorBoolTree>.Some(VendorUserFbIr.RewriteTokenAtoms(this.orderIndex, this.hasTokSymLookup, this.uIdx, tree)) : null;
                }
            }
        }

        /// <summary>
        /// Collects the token-rewritten fire trees for one edge group, one per exit-role target
        /// that has a tree.
        /// </summary>
        [Serializable]
        internal sealed class CollectFireTrees : FSharpFunc<IrEdgeGroup, FSharpList<VendorBoolTree>>
        {
            public Dictionary<int, VendorBoolTree> edgeFireTree;
            public FSharpMap<string, int> orderIndex;
            public FSharpMap<string, Tuple<string, string>> hasTokSymLookup;
            public int uIdx;
            [System.Diagnostics.DebuggerNonUserCode]
            internal CollectFireTrees(Dictionary<int, VendorBoolTree> edgeFireTree, FSharpMap<string, int> orderIndex, FSharpMap<string, Tuple<string, string>> hasTokSymLookup, int uIdx)
            {
                this.edgeFireTree = edgeFireTree;
                this.orderIndex = orderIndex;
                this.hasTokSymLookup = hasTokSymLookup;
                this.uIdx = uIdx;
            }
            public override FSharpList<VendorBoolTree> Invoke(IrEdgeGroup ed)
            {
                // A fresh chooser is built for each group so it can read that group's EdgeIndex.
                VendorUserFbIr.ExitEdgeFireLookup clo = new VendorUserFbIr.ExitEdgeFireLookup(this.edgeFireTree, this.orderIndex, this.hasTokSymLookup, this.uIdx, ed);
                // A group with two exit-role targets and a stored tree yields two entries, both
                // the same rewritten tree; with no exit targets the list is empty.
                return ListModule.Choose<EndpointItem, VendorBoolTree>(clo, @ed.Targets);
            }
        }

        /// <summary>
        /// Source-endpoint predicate comparing Ref with a captured ref id.
        /// </summary>
        [Serializable]
        internal sealed class MatchesSourceRef : FSharpFunc<EndpointItem, bool>
        {
            public string RefId;
            [System.Diagnostics.DebuggerNonUserCode]
            internal MatchesSourceRef(string p)
            {
                this.RefId = p;
            }
            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, this.RefId);
            }
        }

        /// <summary>
        /// Edge-group predicate for transfers that have the captured ref among their sources;
        /// unlike TransferTouchesWork it does not exclude explicit resets.
        /// </summary>
        [Serializable]
        internal sealed class TransferSourceRef : FSharpFunc<IrEdgeGroup, bool>
        {
            public string RefId;
            [System.Diagnostics.DebuggerNonUserCode]
            internal TransferSourceRef(string p)
            {
                this.RefId = p;
            }
            public override bool Invoke(IrEdgeGroup ed)
            {
                // Non-transfer groups give false before any source is checked.
                return @ed.IsTransfer && ListModule.Exists<EndpointItem>(new VendorUserFbIr.MatchesSourceRef(this.RefId), @ed.Sources);
            }
        }

        /// <summary>
        /// Two-argument closure that ORs two trees through OrTrees, suited to folds and reductions
        /// over tree lists.
        /// </summary>
        [Serializable]
        internal sealed class OrTreeCombiner7 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal static readonly OrTreeCombiner7 Instance = new OrTreeCombiner7();
            internal OrTreeCombiner7() { }
            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.OrTrees(a, b);
            }
        }

        /// <summary>
        /// Two-argument closure that ANDs two trees through vbAnd, for folds that require every
        /// condition.
        /// </summary>
        [Serializable]
        internal sealed class AndTreeCombiner10 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal static readonly AndTreeCombiner10 Instance = new AndTreeCombiner10();
            internal AndTreeCombiner10() { }
            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.vbAnd(a, b);
            }
        }

        /// <summary>
        /// Source predicate keeping sources that are not in the drop role, have a token root entry,
        /// and belong to a non-origin work.
        /// </summary>
        [Serializable]
        internal sealed class IsNonOriginSource : FSharpFunc<EndpointItem, bool>
        {
            public Dictionary<string, string> wTokenRoot;
            public FSharpMap<string, IrWork> workById;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IsNonOriginSource(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> workById)
            {
                this.wTokenRoot = wTokenRoot;
                this.workById = workById;
            }
            public override bool Invoke(EndpointItem s)
            {
                // A Ref found in wTokenRoot must also be a key of workById, since the FSharpMap
                // indexer throws KeyNotFoundException for a missing key; drop-role or rootless
                // sources give false before that lookup.
                return !s.Role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer) && this.wTokenRoot.ContainsKey(s.Ref) ? !this.workById[s.Ref].IsOriginWork : false;
            }
        }

        /// <summary>
        /// Pairs an edge group with its non-origin token sources, or gives None when it has none.
        /// </summary>
        [Serializable]
        internal sealed class FilterNonOriginSources : FSharpFunc<IrEdgeGroup, FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>>
        {
            public Dictionary<string, string> wTokenRoot;
            public FSharpMap<string, IrWork> workById;
            [System.Diagnostics.DebuggerNonUserCode]
            internal FilterNonOriginSources(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> workById)
            {
                this.wTokenRoot = wTokenRoot;
                this.workById = workById;
            }
            public override FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>> Invoke(IrEdgeGroup ed)
            {
                // Order and duplicates of the kept sources follow ed.Sources unchanged.
                var sources = ListModule.Filter<EndpointItem>(new VendorUserFbIr.IsNonOriginSource(this.wTokenRoot, this.workById), @ed.Sources);
                // With no surviving source the group is dropped by returning None.
                if (sources.TailOrNull == null)
                {
                    return null;
                }
                return FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>.Some(new Tuple<IrEdgeGroup, FSharpList<EndpointItem>>(ed, sources));
            }
        }

        /// <summary>
        /// Target-endpoint predicate comparing Ref with a captured ref id.
        /// </summary>
        [Serializable]
        internal sealed class MatchesTargetRef : FSharpFunc<EndpointItem, bool>
        {
            public string RefId;
            [System.Diagnostics.DebuggerNonUserCode]
            internal MatchesTargetRef(string p)
            {
                this.RefId = p;
            }
            public override bool Invoke(EndpointItem t)
            {
                return string.Equals(t.Ref, this.RefId);
            }
        }

        /// <summary>
        /// Edge-group predicate for transfers that list the captured ref among their targets.
        /// </summary>
        [Serializable]
        internal sealed class TransferTargetRef : FSharpFunc<IrEdgeGroup, bool>
        {
            public string RefId;
            [System.Diagnostics.DebuggerNonUserCode]
            internal TransferTargetRef(string p)
            {
                this.RefId = p;
            }
            public override bool Invoke(IrEdgeGroup ed)
            {
                // As with TransferSourceRef, explicit-reset transfers are not excluded here.
                return @ed.IsTransfer && ListModule.Exists<EndpointItem>(new VendorUserFbIr.MatchesTargetRef(this.RefId), @ed.Targets);
            }
        }

        /// <summary>
        /// Another OrTrees combiner, used the same way as OrTreeCombiner7.
        /// </summary>
        [Serializable]
        internal sealed class OrTreeJoin2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal static readonly OrTreeJoin2 Instance = new OrTreeJoin2();
            internal OrTreeJoin2() { }
            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.OrTrees(a, b);
            }
        }

        /// <summary>
        /// Another OrTrees combiner with the same behaviour as OrTreeJoin2.
        /// </summary>
        [Serializable]
        internal sealed class OrTreeMerge3 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal static readonly OrTreeMerge3 Instance = new OrTreeMerge3();
            internal OrTreeMerge3() { }
            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.OrTrees(a, b);
            }
        }
    }
}
