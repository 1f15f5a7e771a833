/*
 * Supplies F# function objects that VendorUserFbIr passes to F# list and fold functions. Each
 * closure keeps what it needs (project IR, a work, lookup dictionaries) in fields set by its
 * constructor, and reads them on every Invoke; closures that capture nothing share one static
 * Instance. The boolean-tree combiners merge VendorBoolTree values pairwise. The predicates test
 * whether interlocks, token assignments and call specs refer to a bound token, and the endpoint
 * filters choose which sources of an edge group count as token sources for a work. The call-site
 * mappers key, group and sort call-site rows by call id, target work and arbitration order.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using CallSiteRow = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>;

namespace Melronor.Codegen
{
    using CallSiteEntry = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, string, string, CallSiteRow>;
    using ArbitrationKey = System.Tuple<System.Tuple<string, string, string>, string, string, int>;

    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Two-argument closure that ANDs two trees; deriving from OptimizedClosures lets F# folds
        /// and reductions call Invoke(a, b) in one step instead of through a curried chain.
        /// </summary>
        internal sealed class BoolTreeAndCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolTreeAndCombiner()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                // The result depends on vbAnd alone, so the fold order the caller uses decides how
                // the tree nests.
                return vbAnd(a, b);
            }

            internal static readonly BoolTreeAndCombiner Instance = new BoolTreeAndCombiner();
        }

        /// <summary>
        /// Two-argument closure with the same shape as the AND combiners, but it merges with
        /// OrTrees.
        /// </summary>
        internal sealed class BoolTreeOrCombiner2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolTreeOrCombiner2()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return OrTrees(a, b);
            }

            internal static readonly BoolTreeOrCombiner2 Instance = new BoolTreeOrCombiner2();
        }

        /// <summary>
        /// Same pairwise AND as BoolTreeAndCombiner, kept as its own shared instance.
        /// </summary>
        internal sealed class BoolTreeAndPairCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolTreeAndPairCombiner()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return vbAnd(a, b);
            }

            internal static readonly BoolTreeAndPairCombiner Instance = new BoolTreeAndPairCombiner();
        }

        /// <summary>
        /// Stateless predicate over expression text, shared through Instance.
        /// </summary>
        internal sealed class TokenPrefixMatcher : FSharpFunc<string, bool>
        {
            internal TokenPrefixMatcher()
            {
            }

            public override bool Invoke(string s)
            {
                // The lookbehind rejects a match when "token." follows an ASCII letter, digit,
                // underscore or any char from U+0080 to U+FFFF, so "token.x" and "(token.x" match
                // while "mytoken.x" and "_token.x" do not; at the start of the string nothing
                // precedes, so it matches.
                return Regex.IsMatch(s, "(?<![A-Za-z0-9_\\u0080-\\uFFFF])token\\.");
            }

            internal static readonly TokenPrefixMatcher Instance = new TokenPrefixMatcher();
        }

        /// <summary>
        /// Test for a (work, interlock) pair; only the interlock is inspected, and the work is
        /// ignored.
        /// </summary>
        internal sealed class WorkInterlockBoundTokenTest : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool>
        {
            public ControlProjectIr ir;

            internal WorkInterlockBoundTokenTest(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override bool Invoke(Tuple<IrWork, IrInterlockSpec> workAndInterlock)
            {
                IrInterlockSpec interlock = workAndInterlock.Item2;
                // The captured IR is passed so that exprReferencesBoundToken can decide what
                // counts as a bound token.
                return ClosedInitialGuard.exprReferencesBoundToken(ir, interlock.Expr);
            }
        }

        internal sealed class TokenAssignBoundTokenTest : FSharpFunc<TokenAssignOp, bool>
        {
            public ControlProjectIr ir;

            internal TokenAssignBoundTokenTest(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            /// <summary>
            /// Checks the assignment's expression text, not its target.
            /// </summary>
            public override bool Invoke(TokenAssignOp top)
            {
                return ClosedInitialGuard.exprReferencesBoundToken(ir, top.ExprText);
            }
        }

        internal sealed class InterlockSpecBoundTokenTest : FSharpFunc<IrInterlockSpec, bool>
        {
            public ControlProjectIr ir;

            internal InterlockSpecBoundTokenTest(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override bool Invoke(IrInterlockSpec interlock)
            {
                return ClosedInitialGuard.exprReferencesBoundToken(ir, interlock.Expr);
            }
        }

        /// <summary>
        /// Predicate that reports whether any part of a call spec involves a bound token.
        /// </summary>
        internal sealed class CallSpecTokenPredicate : FSharpFunc<IrCallSpec, bool>
        {
            public ControlProjectIr ir;
            /// <summary>
            /// Caller-supplied test for one IO spec string; it is applied to each entry of IoSpecs.
            /// </summary>
            public FSharpFunc<string, bool> ioSpecHasTok;

            internal CallSpecTokenPredicate(ControlProjectIr ir, FSharpFunc<string, bool> ioSpecHasTok)
            {
                this.ir = ir;
                this.ioSpecHasTok = ioSpecHasTok;
            }

            /// <summary>
            /// Returns true as soon as the when expression, the while expression or any interlock
            /// refers to a bound token; only when all three fail does it scan IoSpecs with
            /// ioSpecHasTok, so that test is never run for a call already matched.
            /// </summary>
            public override bool Invoke(IrCallSpec cb)
            {
                // A null WhenExpr or WhileExpr is an absent F# option, so a missing clause counts
                // as no reference rather than failing on .Value.
                if ((cb.WhenExpr != null && ClosedInitialGuard.exprReferencesBoundToken(ir, cb.WhenExpr.Value))
                    || (cb.WhileExpr != null && ClosedInitialGuard.exprReferencesBoundToken(ir, cb.WhileExpr.Value))
                    || ListModule.Exists<IrInterlockSpec>(new InterlockSpecBoundTokenTest(ir), cb.Interlocks))
                {
                    return true;
                }
                return ListModule.Exists<string>(ioSpecHasTok, cb.IoSpecs);
            }
        }

        /// <summary>
        /// Orders endpoints by Ref alone, with an ordinal comparison so the order does not depend
        /// on culture: "B" sorts before "a".
        /// </summary>
        internal sealed class EndpointRefOrdinalComparer : OptimizedClosures.FSharpFunc<EndpointItem, EndpointItem, int>
        {
            internal EndpointRefOrdinalComparer()
            {
            }

            public override int Invoke(EndpointItem a, EndpointItem b)
            {
                return StringComparer.Ordinal.Compare(a.Ref, b.Ref);
            }

            internal static readonly EndpointRefOrdinalComparer Instance = new EndpointRefOrdinalComparer();
        }

        /// <summary>
        /// Keeps an endpoint only if it names another work that carries a token and is not an
        /// origin work.
        /// </summary>
        internal sealed class EndpointNotOriginOfTokenFilter : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// Work ids that carry a token; only the keys are read here.
            /// </summary>
            public Dictionary<string, string> wHasTok;
            /// <summary>
            /// Map from work id to work, used to check IsOriginWork for a kept ref.
            /// </summary>
            public FSharpMap<string, IrWork> workById;
            /// <summary>
            /// The work being examined; endpoints pointing back at it are dropped.
            /// </summary>
            public IrWork w;

            internal EndpointNotOriginOfTokenFilter(Dictionary<string, string> wHasTok, FSharpMap<string, IrWork> workById, IrWork w)
            {
                this.wHasTok = wHasTok;
                this.workById = workById;
                this.w = w;
            }

            public override bool Invoke(EndpointItem s)
            {
                // Drop-role endpoints and self references are rejected first. The token check then
                // guards the map lookup, which throws if workById lacks a ref that wHasTok holds.
                if (!s.Role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer)
                    && !string.Equals(s.Ref, w.Id)
                    && wHasTok.ContainsKey(s.Ref))
                {
                    return !workById[s.Ref].IsOriginWork;
                }
                return false;
            }
        }

        /// <summary>
        /// For one edge group into w, yields the group with its token-carrying sources, or None
        /// when there are none.
        /// </summary>
        internal sealed class SortedTokenSourcesSelector : FSharpFunc<IrEdgeGroup, FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>>
        {
            public Dictionary<string, string> wHasTok;
            public FSharpMap<string, IrWork> workById;
            public IrWork w;

            internal SortedTokenSourcesSelector(Dictionary<string, string> wHasTok, FSharpMap<string, IrWork> workById, IrWork w)
            {
                this.wHasTok = wHasTok;
                this.workById = workById;
                this.w = w;
            }

            public override FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>> Invoke(IrEdgeGroup ed)
            {
                // Filter first, then sort. For example, sources with refs "b", "w" (w itself) and
                // "A", where "b" and "A" carry tokens and are not origins, become the list "A",
                // "b".
                FSharpList<EndpointItem> sources =
                    ListModule.SortWith<EndpointItem>(
                        EndpointRefOrdinalComparer.Instance,
                        ListModule.Filter<EndpointItem>(new EndpointNotOriginOfTokenFilter(wHasTok, workById, w), ed.Sources));
                // An empty filtered list becomes None, so a group with no qualifying source is
                // left out rather than kept with an empty list.
                if (sources.IsEmpty)
                {
                    return FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>.None;
                }
                return FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>.Some(
                    new Tuple<IrEdgeGroup, FSharpList<EndpointItem>>(ed, sources));
            }
        }

        internal sealed class EndpointRefMatchesWork : FSharpFunc<EndpointItem, bool>
        {
            public IrWork w;

            internal EndpointRefMatchesWork(IrWork w)
            {
                this.w = w;
            }

            public override bool Invoke(EndpointItem t)
            {
                return string.Equals(t.Ref, w.Id);
            }
        }

        /// <summary>
        /// Selects the edge groups that move a token into w from somewhere else.
        /// </summary>
        internal sealed class TransferEdgeTargetsWorkPredicate : FSharpFunc<IrEdgeGroup, bool>
        {
            public IrWork w;

            internal TransferEdgeTargetsWorkPredicate(IrWork w)
            {
                this.w = w;
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                // Only transfer groups that are not self cycles qualify, and then only when some
                // target's Ref equals w.Id; every other group yields false without scanning its
                // targets.
                if (ed.IsTransfer && !ed.IsSelfCycle)
                {
                    return ListModule.Exists<EndpointItem>(new EndpointRefMatchesWork(w), ed.Targets);
                }
                return false;
            }
        }

        /// <summary>
        /// Wraps an int formatter and forwards each call unchanged, so the result is the inner
        /// formatter's string.
        /// </summary>
        internal sealed class LeftPartialIntFormatter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal LeftPartialIntFormatter(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class LeftCurriedFormatterFactory : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;

            internal LeftCurriedFormatterFactory(FSharpFunc<string, FSharpFunc<int, string>> outer)
            {
                Outer = outer;
            }

            /// <summary>
            /// Applies the outer curried formatter to the text, then wraps the int formatter it
            /// returns; each call builds a new wrapper.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string text)
            {
                FSharpFunc<int, string> inner = Outer.Invoke(text);
                return new LeftPartialIntFormatter(inner);
            }
        }

        /// <summary>
        /// Same forwarding wrapper as LeftPartialIntFormatter, used by
        /// RightCurriedFormatterFactory.
        /// </summary>
        internal sealed class RightPartialIntFormatter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal RightPartialIntFormatter(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class RightCurriedFormatterFactory : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;

            internal RightCurriedFormatterFactory(FSharpFunc<string, FSharpFunc<int, string>> outer)
            {
                Outer = outer;
            }

            /// <summary>
            /// Same two steps as the left factory: partially apply to the text, then wrap.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string text)
            {
                FSharpFunc<int, string> inner = Outer.Invoke(text);
                return new RightPartialIntFormatter(inner);
            }
        }

        /// <summary>
        /// Another pairwise AND combiner with its own shared instance; it behaves the same as
        /// BoolTreeAndCombiner.
        /// </summary>
        internal sealed class BoolTreeMergeAnd : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolTreeMergeAnd()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return vbAnd(a, b);
            }

            internal static readonly BoolTreeMergeAnd Instance = new BoolTreeMergeAnd();
        }

        internal sealed class EndpointRefSelector2 : FSharpFunc<EndpointItem, string>
        {
            internal EndpointRefSelector2()
            {
            }

            /// <summary>
            /// Projects an endpoint to its referenced work id.
            /// </summary>
            public override string Invoke(EndpointItem s)
            {
                return s.Ref;
            }

            internal static readonly EndpointRefSelector2 Instance = new EndpointRefSelector2();
        }

        /// <summary>
        /// Maps a work id to its token root through the captured dictionary.
        /// </summary>
        internal sealed class WorkTokenRootLookup : FSharpFunc<string, string>
        {
            public Dictionary<string, string> wTokenRoot;

            internal WorkTokenRootLookup(Dictionary<string, string> wTokenRoot)
            {
                this.wTokenRoot = wTokenRoot;
            }

            public override string Invoke(string sId)
            {
                // The indexer throws KeyNotFoundException for an id that has no root, so callers
                // must pass only ids already in wTokenRoot.
                return wTokenRoot[sId];
            }
        }

        internal sealed class WorkTokenSpecTryLookup : FSharpFunc<string, FSharpOption<string>>
        {
            public Dictionary<string, string> wTokenSpec;

            internal WorkTokenSpecTryLookup(Dictionary<string, string> wTokenSpec)
            {
                this.wTokenSpec = wTokenSpec;
            }

            /// <summary>
            /// Unlike WorkTokenRootLookup, a missing id gives None instead of throwing.
            /// </summary>
            public override FSharpOption<string> Invoke(string sId)
            {
                if (wTokenSpec.TryGetValue(sId, out var spec))
                {
                    return FSharpOption<string>.Some(spec);
                }
                return FSharpOption<string>.None;
            }
        }

        /// <summary>
        /// Pairwise AND combiner with its own shared instance, same behavior as the other AND
        /// combiners.
        /// </summary>
        internal sealed class BoolTreeJoinAnd : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolTreeJoinAnd()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return vbAnd(a, b);
            }

            internal static readonly BoolTreeJoinAnd Instance = new BoolTreeJoinAnd();
        }

        /// <summary>
        /// Builds the sort key for a call site within one token group.
        /// </summary>
        internal sealed class ArbitrationOrderKeyMapper : FSharpFunc<CallSiteRow, ArbitrationKey>
        {
            public ControlProjectIr ir;
            /// <summary>
            /// Token id of the group being sorted; CallArbitration.order uses it to rank each call.
            /// </summary>
            public string tid;

            internal ArbitrationOrderKeyMapper(ControlProjectIr ir, string tid)
            {
                this.ir = ir;
                this.tid = tid;
            }

            public override ArbitrationKey Invoke(CallSiteRow site)
            {
                IrWork callerWork = site.Item1;
                IrCallSpec call = site.Item2;
                // Tuples compare item by item, so the arbitration order decides first; the
                // caller's Uid, then its Id, then the call index only break ties. For example, two
                // calls with equal order and Uid from a work with Id "W1" are ordered by
                // CallIndex, 0 before 1.
                return new ArbitrationKey(CallArbitration.order(ir, tid, call), callerWork.Uid, callerWork.Id, call.CallIndex);
            }
        }

        internal sealed class SortedArbitrationGroupMapper : FSharpFunc<Tuple<string, FSharpList<CallSiteRow>>, Tuple<string, FSharpList<CallSiteRow>>>
        {
            public ControlProjectIr ir;

            internal SortedArbitrationGroupMapper(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            /// <summary>
            /// Keeps the group's token id and returns its sites sorted by arbitration key; the key
            /// mapper is built with this group's tid, so each group is ranked against its own
            /// token.
            /// </summary>
            public override Tuple<string, FSharpList<CallSiteRow>> Invoke(Tuple<string, FSharpList<CallSiteRow>> group)
            {
                string tid = group.Item1;
                FSharpList<CallSiteRow> sites = group.Item2;
                return new Tuple<string, FSharpList<CallSiteRow>>(
                    tid,
                    ListModule.SortBy<CallSiteRow, ArbitrationKey>(new ArbitrationOrderKeyMapper(ir, tid), sites));
            }
        }

        internal sealed class CallWorkIdSelector : FSharpFunc<CallSiteRow, string>
        {
            internal CallWorkIdSelector()
            {
            }

            /// <summary>
            /// Item3 is the called work, so rows group or compare by the target work's Id.
            /// </summary>
            public override string Invoke(CallSiteRow site)
            {
                return site.Item3.Id;
            }

            internal static readonly CallWorkIdSelector Instance = new CallWorkIdSelector();
        }

        internal sealed class CallIdGroupingMapper : FSharpFunc<CallSiteRow, Tuple<string, CallSiteEntry>>
        {
            internal CallIdGroupingMapper()
            {
            }

            /// <summary>
            /// Pairs each row with its CallId for grouping. The entry keeps caller, call, target,
            /// Item6 and Item7 directly, and the whole row as its last item, so the fields left out
            /// (Item4, Item5, Item8) stay reachable.
            /// </summary>
            public override Tuple<string, CallSiteEntry> Invoke(CallSiteRow site)
            {
                IrWork callerWork = site.Item1;
                IrCallSpec call = site.Item2;
                IrWork targetWork = site.Item3;
                string sixth = site.Item6;
                string seventh = site.Item7;
                return new Tuple<string, CallSiteEntry>(
                    call.CallId,
                    new CallSiteEntry(callerWork, call, targetWork, sixth, seventh, site));
            }

            internal static readonly CallIdGroupingMapper Instance = new CallIdGroupingMapper();
        }

        internal sealed class CallArbitrationStringSelector : FSharpFunc<CallSiteRow, string>
        {
            public ControlProjectIr ir;
            public IrWork w;

            internal CallArbitrationStringSelector(ControlProjectIr ir, IrWork w)
            {
                this.ir = ir;
                this.w = w;
            }

            /// <summary>
            /// Resolves the action policy for this row's caller work and call against w, then
            /// renders it as a string with DescribeActionPolicy.
            /// </summary>
            public override string Invoke(CallSiteRow site)
            {
                return DescribeActionPolicy(TypedPlcIr.ResolveCallSitePolicy(ir, site.Item1, site.Item2, w));
            }
        }

        internal sealed class CanCallLiftToTargetFilter : FSharpFunc<CallSiteRow, bool>
        {
            public ControlProjectIr ir;
            public IrWork w;

            internal CanCallLiftToTargetFilter(ControlProjectIr ir, IrWork w)
            {
                this.ir = ir;
                this.w = w;
            }

            /// <summary>
            /// Decides from system names alone: the caller work's SystemName against w's
            /// SystemName.
            /// </summary>
            public override bool Invoke(CallSiteRow site)
            {
                return IrCutRoles.canCallLiftToTargetWork(ir, site.Item1.SystemName, w.SystemName);
            }
        }

        internal sealed partial class CallLiftContext : FSharpFunc<CallSiteRow, bool>
        {
            /// <summary>
            /// Project IR and work captured by this closure for its checks on call-site rows.
            /// </summary>
            public ControlProjectIr ir;
            public IrWork w;
        }
    }
}
