/*
 * Function objects that AasType2Model passes to F# list, set and map functions to pick which edge
 * groups and works belong to a system, to summarise flows, to number flows, APIs, variables and
 * observations by position, and to resolve call positions. Stateful filters take their sets and
 * maps through the constructor and only read them afterwards. Flow summaries come in two forms.
 * One is driven by declared flows and takes the origin flag from the declaration; the other is
 * driven by flow names and derives the flag from the matched works. The string binders wrap
 * curried string functions so that each stage of partial application returns a forwarding wrapper.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        internal sealed partial class WorkIdSelector : FSharpFunc<IrWork, string>
        {
            /// <summary>
            /// One shared instance, so callers reuse a single object instead of allocating one per
            /// use.
            /// </summary>
            internal static readonly WorkIdSelector Shared = new WorkIdSelector();
        }

        /// <summary>
        /// Used with List.choose: an exit endpoint yields None and drops out, and every other
        /// endpoint contributes its Ref.
        /// </summary>
        internal sealed class NonExitEndpointRef : FSharpFunc<EndpointItem, FSharpOption<string>>
        {
            internal static readonly NonExitEndpointRef Shared = new NonExitEndpointRef();

            internal NonExitEndpointRef()
            {
            }

            public override FSharpOption<string> Invoke(EndpointItem ep)
            {
                // The role is compared with F# generic (structural) equality, not reference
                // equality.
                if (ep.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
                {
                    // For FSharpOption, null is the representation of None, so Choose skips this
                    // endpoint.
                    return null;
                }
                return FSharpOption<string>.Some(ep.Ref);
            }
        }

        /// <summary>
        /// True when the ref is a key of sysWorkById; EdgeGroupFilter uses it to detect an endpoint
        /// on one of the system's own works.
        /// </summary>
        internal sealed class SysWorkIdPredicate : FSharpFunc<string, bool>
        {
            public FSharpMap<string, IrWork> sysWorkById;

            internal SysWorkIdPredicate(FSharpMap<string, IrWork> sysWorkById)
            {
                this.sysWorkById = sysWorkById;
            }

            public override bool Invoke(string r)
            {
                return MapModule.ContainsKey<string, IrWork>(r, sysWorkById);
            }
        }

        /// <summary>
        /// True when the ref is one of all work ids in the IR set; EdgeGroupFilter only asks this
        /// after the system check has failed.
        /// </summary>
        internal sealed class IrWorkIdPredicate : FSharpFunc<string, bool>
        {
            public FSharpSet<string> allIrWorkIdSet;

            internal IrWorkIdPredicate(FSharpSet<string> allIrWorkIdSet)
            {
                this.allIrWorkIdSet = allIrWorkIdSet;
            }

            public override bool Invoke(string r)
            {
                return SetModule.Contains<string>(r, allIrWorkIdSet);
            }
        }

        /// <summary>
        /// Decides whether an edge group is kept for the system, testing in a fixed order so that
        /// the first rule to match wins.
        /// </summary>
        internal sealed class EdgeGroupFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            public FSharpMap<string, IrWork> sysWorkById;
            public FSharpSet<string> sysAllowedScopes;
            public FSharpSet<string> allIrWorkIdSet;

            internal EdgeGroupFilter(FSharpMap<string, IrWork> sysWorkById, FSharpSet<string> sysAllowedScopes, FSharpSet<string> allIrWorkIdSet)
            {
                this.sysWorkById = sysWorkById;
                this.sysAllowedScopes = sysAllowedScopes;
                this.allIrWorkIdSet = allIrWorkIdSet;
            }

            public override bool Invoke(IrEdgeGroup eg)
            {
                // Sources are followed by Targets, and exit endpoints are removed. With sources
                // ["A"] and targets ["B" (exit)], refs is just ["A"].
                var refs = ListModule.Choose<EndpointItem, string>(NonExitEndpointRef.Shared, ListModule.Append<EndpointItem>(eg.Sources, eg.Targets));
                // Any endpoint on a system work keeps the group, even if other endpoints name
                // works outside the system.
                if (ListModule.Exists<string>(new SysWorkIdPredicate(sysWorkById), refs))
                {
                    return true;
                }
                // This is reached only when no ref is a system work, so a match here is an IR work
                // outside sysWorkById, and the group is rejected.
                if (ListModule.Exists<string>(new IrWorkIdPredicate(allIrWorkIdSet), refs))
                {
                    return false;
                }
                // No endpoint named any known work: this includes the case where every endpoint
                // was an exit or the lists were empty. The group's Scope alone then decides.
                return SetModule.Contains<string>(eg.Scope, sysAllowedScopes);
            }
        }

        /// <summary>
        /// Keeps a work for one declared flow: the work must not be excluded by IsExcludedWork,
        /// given the declared flow names and direct work uids, and its FlowName must equal the
        /// flow's Name.
        /// </summary>
        internal sealed class FlowWorkMatcher : FSharpFunc<IrWork, bool>
        {
            public FSharpSet<string> declaredFlowNameSet;
            public FSharpSet<string> sysDirectWorkUids;
            public FlowDecl fl;

            internal FlowWorkMatcher(FSharpSet<string> declaredFlowNameSet, FSharpSet<string> sysDirectWorkUids, FlowDecl fl)
            {
                this.declaredFlowNameSet = declaredFlowNameSet;
                this.sysDirectWorkUids = sysDirectWorkUids;
                this.fl = fl;
            }

            public override bool Invoke(IrWork w)
            {
                // The exclusion check runs first, so an excluded work is dropped even when its
                // flow name matches.
                if (IsExcludedWork(declaredFlowNameSet, sysDirectWorkUids, w))
                {
                    return false;
                }
                // string.Equals is ordinal and case-sensitive: a FlowName of "Main" does not match
                // a flow named "main".
                return string.Equals(w.FlowName, fl.Name);
            }
        }

        /// <summary>
        /// Turns one declared flow into a (name, origin flag, works) triple. The flag is copied
        /// from FlowDecl.IsOrigin, not derived from the works.
        /// </summary>
        internal sealed class FlowSummaryMapper : FSharpFunc<FlowDecl, Tuple<string, bool, FSharpList<IrWork>>>
        {
            public FSharpList<IrWork> sysWorksInIr;
            public FSharpSet<string> declaredFlowNameSet;
            public FSharpSet<string> sysDirectWorkUids;

            internal FlowSummaryMapper(FSharpList<IrWork> sysWorksInIr, FSharpSet<string> declaredFlowNameSet, FSharpSet<string> sysDirectWorkUids)
            {
                this.sysWorksInIr = sysWorksInIr;
                this.declaredFlowNameSet = declaredFlowNameSet;
                this.sysDirectWorkUids = sysDirectWorkUids;
            }

            public override Tuple<string, bool, FSharpList<IrWork>> Invoke(FlowDecl fl)
            {
                // A new matcher is built for each flow because it captures that flow. Works keep
                // their order from sysWorksInIr, and a flow with no matching works gets an empty
                // list.
                return new Tuple<string, bool, FSharpList<IrWork>>(fl.Name, fl.IsOrigin, ListModule.Filter<IrWork>(new FlowWorkMatcher(declaredFlowNameSet, sysDirectWorkUids, fl), sysWorksInIr));
            }
        }

        /// <summary>
        /// Applies the same test as FlowWorkMatcher but takes the flow name as a plain string;
        /// changes to one should be mirrored in the other.
        /// </summary>
        internal sealed class FlowNameWorkFilter : FSharpFunc<IrWork, bool>
        {
            public FSharpSet<string> declaredFlowNameSet;
            public FSharpSet<string> sysDirectWorkUids;
            public string fName;

            internal FlowNameWorkFilter(FSharpSet<string> declaredFlowNameSet, FSharpSet<string> sysDirectWorkUids, string fName)
            {
                this.declaredFlowNameSet = declaredFlowNameSet;
                this.sysDirectWorkUids = sysDirectWorkUids;
                this.fName = fName;
            }

            public override bool Invoke(IrWork w)
            {
                if (IsExcludedWork(declaredFlowNameSet, sysDirectWorkUids, w))
                {
                    return false;
                }
                return string.Equals(w.FlowName, fName);
            }
        }

        /// <summary>
        /// Reads IrWork.IsOriginWork; FlowNameSummaryMapper uses it to derive a flow's origin flag.
        /// </summary>
        internal sealed class OriginWorkPredicate : FSharpFunc<IrWork, bool>
        {
            internal static readonly OriginWorkPredicate Shared = new OriginWorkPredicate();

            internal OriginWorkPredicate()
            {
            }

            public override bool Invoke(IrWork w)
            {
                return w.IsOriginWork;
            }
        }

        /// <summary>
        /// Builds the same triple as FlowSummaryMapper, but from a bare flow name. The origin flag
        /// is true when at least one of the matched works is an origin work.
        /// </summary>
        internal sealed class FlowNameSummaryMapper : FSharpFunc<string, Tuple<string, bool, FSharpList<IrWork>>>
        {
            public FSharpList<IrWork> sysWorksInIr;
            public FSharpSet<string> declaredFlowNameSet;
            public FSharpSet<string> sysDirectWorkUids;

            internal FlowNameSummaryMapper(FSharpList<IrWork> sysWorksInIr, FSharpSet<string> declaredFlowNameSet, FSharpSet<string> sysDirectWorkUids)
            {
                this.sysWorksInIr = sysWorksInIr;
                this.declaredFlowNameSet = declaredFlowNameSet;
                this.sysDirectWorkUids = sysDirectWorkUids;
            }

            public override Tuple<string, bool, FSharpList<IrWork>> Invoke(string fName)
            {
                // Filters sysWorksInIr with the same exclusion and name test that FlowWorkMatcher
                // uses.
                var works = ListModule.Filter<IrWork>(new FlowNameWorkFilter(declaredFlowNameSet, sysDirectWorkUids, fName), sysWorksInIr);
                // Example: for matched works [w1 (IsOriginWork false), w2 (true)] the result is
                // (fName, true, [w1; w2]); for no matched works the flag is false.
                return new Tuple<string, bool, FSharpList<IrWork>>(fName, ListModule.Exists<IrWork>(OriginWorkPredicate.Shared, works), works);
            }
        }

        /// <summary>
        /// Forwards each call unchanged to the function produced by the first stage of
        /// StringFuncBinder.
        /// </summary>
        internal sealed class BoundStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;

            internal BoundStringFunc(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies OuterFunc to the first argument and wraps the returned function, so
        /// f.Invoke(a).Invoke(b) gives the same result as OuterFunc.Invoke(a).Invoke(b).
        /// </summary>
        internal sealed class StringFuncBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

            internal StringFuncBinder(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
            {
                this.OuterFunc = outerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new BoundStringFunc(OuterFunc.Invoke(arg));
            }
        }

        /// <summary>
        /// Takes an index and a flow summary and returns (flow name, index), dropping the origin
        /// flag and the work list. For example, index 2 with ("F", true, works) gives ("F", 2).
        /// </summary>
        internal sealed class FlowIndexPairer : OptimizedClosures.FSharpFunc<int, Tuple<string, bool, FSharpList<IrWork>>, Tuple<string, int>>
        {
            internal static readonly FlowIndexPairer Shared = new FlowIndexPairer();

            internal FlowIndexPairer()
            {
            }

            public override Tuple<string, int> Invoke(int fIdx, Tuple<string, bool, FSharpList<IrWork>> tupledArg)
            {
                string name = tupledArg.Item1;
                return new Tuple<string, int>(name, fIdx);
            }
        }

        /// <summary>
        /// Final stage of ForwardStringBinder; it only delegates to the captured function.
        /// </summary>
        internal sealed class ForwardStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;

            internal ForwardStringFunc(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Works like StringFuncBinder: the first argument goes to OuterFunc, and the resulting
        /// function is wrapped in a ForwardStringFunc.
        /// </summary>
        internal sealed class ForwardStringBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

            internal ForwardStringBinder(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
            {
                this.OuterFunc = outerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new ForwardStringFunc(OuterFunc.Invoke(arg));
            }
        }

        /// <summary>
        /// Last stage of the three-argument chain started by StringCurryBinder.
        /// </summary>
        internal sealed class TrailingStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnermostFunc;

            internal TrailingStringFunc(FSharpFunc<string, string> innermostFunc)
            {
                this.InnermostFunc = innermostFunc;
            }

            public override string Invoke(string arg)
            {
                return InnermostFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle stage of the three-argument chain: it applies the second argument and wraps the
        /// result for the third.
        /// </summary>
        internal sealed class TrailingStringBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            internal TrailingStringBinder(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new TrailingStringFunc(InnerFunc.Invoke(arg));
            }
        }

        /// <summary>
        /// Curries a three-string function one argument at a time. a, then b, then c reach
        /// OuterFunc.Invoke(a).Invoke(b).Invoke(c), and each wrapper adds no behaviour of its own.
        /// </summary>
        internal sealed class StringCurryBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> OuterFunc;

            internal StringCurryBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> outerFunc)
            {
                this.OuterFunc = outerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                return new TrailingStringBinder(OuterFunc.Invoke(arg));
            }
        }

        /// <summary>
        /// Final stage of InnerStringBinder; it only delegates.
        /// </summary>
        internal sealed class InnerStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;

            internal InnerStringFunc(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-stage forwarding binder of the same shape as StringFuncBinder, whose result is
        /// wrapped in InnerStringFunc.
        /// </summary>
        internal sealed class InnerStringBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

            internal InnerStringBinder(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
            {
                this.OuterFunc = outerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new InnerStringFunc(OuterFunc.Invoke(arg));
            }
        }

        /// <summary>
        /// Converts a map entry into a (key, value) tuple so that entries can be handled as
        /// ordinary F# tuples; the value triple is passed through unchanged.
        /// </summary>
        internal sealed class KeyValueToTuple : FSharpFunc<KeyValuePair<string, Tuple<int, int, bool>>, Tuple<string, Tuple<int, int, bool>>>
        {
            internal static readonly KeyValueToTuple Shared = new KeyValueToTuple();

            internal KeyValueToTuple()
            {
            }

            public override Tuple<string, Tuple<int, int, bool>> Invoke(KeyValuePair<string, Tuple<int, int, bool>> kv)
            {
                return new Tuple<string, Tuple<int, int, bool>>(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// Pairs an API declaration's Name with the index it is given, for example ("Start", 0) for
        /// the first API passed with index 0.
        /// </summary>
        internal sealed class ApiNameIndexPairer : OptimizedClosures.FSharpFunc<int, ApiDecl, Tuple<string, int>>
        {
            internal static readonly ApiNameIndexPairer Shared = new ApiNameIndexPairer();

            internal ApiNameIndexPairer()
            {
            }

            public override Tuple<string, int> Invoke(int idx, ApiDecl a)
            {
                return new Tuple<string, int>(a.Name, idx);
            }
        }

        /// <summary>
        /// Pairs a variable declaration's Name with its index, in the same way as
        /// ApiNameIndexPairer.
        /// </summary>
        internal sealed class VariableNameIndexPairer : OptimizedClosures.FSharpFunc<int, VariableDecl, Tuple<string, int>>
        {
            internal static readonly VariableNameIndexPairer Shared = new VariableNameIndexPairer();

            internal VariableNameIndexPairer()
            {
            }

            public override Tuple<string, int> Invoke(int idx, VariableDecl v)
            {
                return new Tuple<string, int>(v.Name, idx);
            }
        }

        /// <summary>
        /// Pairs an observation declaration's Name with its index, in the same way as
        /// ApiNameIndexPairer.
        /// </summary>
        internal sealed class ObserveNameIndexPairer : OptimizedClosures.FSharpFunc<int, ObserveDecl, Tuple<string, int>>
        {
            internal static readonly ObserveNameIndexPairer Shared = new ObserveNameIndexPairer();

            internal ObserveNameIndexPairer()
            {
            }

            public override Tuple<string, int> Invoke(int idx, ObserveDecl o)
            {
                return new Tuple<string, int>(o.Name, idx);
            }
        }

        /// <summary>
        /// Final stage of MiddleStringBinder; it only delegates.
        /// </summary>
        internal sealed class MiddleStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;

            internal MiddleStringFunc(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-stage forwarding binder whose result is wrapped in MiddleStringFunc.
        /// </summary>
        internal sealed class MiddleStringBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

            internal MiddleStringBinder(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
            {
                this.OuterFunc = outerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new MiddleStringFunc(OuterFunc.Invoke(arg));
            }
        }

        /// <summary>
        /// Final stage of LeafStringBinder; it only delegates.
        /// </summary>
        internal sealed class LeafStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;

            internal LeafStringFunc(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-stage forwarding binder whose result is wrapped in LeafStringFunc.
        /// </summary>
        internal sealed class LeafStringBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

            internal LeafStringBinder(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
            {
                this.OuterFunc = outerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new LeafStringFunc(OuterFunc.Invoke(arg));
            }
        }

        /// <summary>
        /// Resolves a call index to its call position; an index that is not in the map gives None
        /// rather than throwing.
        /// </summary>
        internal sealed class CallPosByIndexLookup : FSharpFunc<int, FSharpOption<int>>
        {
            public FSharpMap<int, int> callPosByCallIndex;

            internal CallPosByIndexLookup(FSharpMap<int, int> callPosByCallIndex)
            {
                this.callPosByCallIndex = callPosByCallIndex;
            }

            public override FSharpOption<int> Invoke(int pCallIdx)
            {
                return MapModule.TryFind<int, int>(pCallIdx, callPosByCallIndex);
            }
        }

        /// <summary>
        /// Resolves a call id to its call position, giving None when the id is unknown.
        /// </summary>
        internal sealed class CallPosByIdLookup : FSharpFunc<string, FSharpOption<int>>
        {
            public FSharpMap<string, int> callPosByCallId;

            internal CallPosByIdLookup(FSharpMap<string, int> callPosByCallId)
            {
                this.callPosByCallId = callPosByCallId;
            }

            public override FSharpOption<int> Invoke(string pId)
            {
                // Only the looked-up id is trimmed, not the map keys, so " C1 " finds key "C1" but
                // cannot find key " C1 ". pId must be non-null because Trim is called on it.
                return MapModule.TryFind<string, int>(pId.Trim(), callPosByCallId);
            }
        }

        internal sealed partial class ElementNodeBuilder : OptimizedClosures.FSharpFunc<int, int, AasElementNode>
        {
            /// <summary>
            /// selfSmId, fIdx and wIdx locate the owning work inside this submodel. They are fixed
            /// per work, while Invoke varies only the predecessor number and call position.
            /// </summary>
            public string selfSmId;
            public int fIdx;
            public int wIdx;

            internal ElementNodeBuilder(string selfSmId, int fIdx, int wIdx)
            {
                this.selfSmId = selfSmId;
                this.fIdx = fIdx;
                this.wIdx = wIdx;
            }

            /// <summary>
            /// The i-th predecessor reference, pointing at the call at position pos of the same
            /// work.
            /// </summary>
            public override AasElementNode Invoke(int i, int pos)
            {
                // Indices are formatted with the invariant culture, so path values are plain
                // digits whatever the current culture. Example: i=0, fIdx=1, wIdx=3, pos=2 gives
                // "Predecessor_0" with the path Submodel selfSmId / Flows / 1 / Works / 3 / Calls
                // / 2.
                return makeModelRefWithConcept("Predecessor", "Predecessor_" + i.ToString(System.Globalization.CultureInfo.InvariantCulture), null, ListModule.OfArray(new[]
                {
                    Tuple.Create("Submodel", selfSmId),
                    Tuple.Create("SubmodelElementList", "Flows"),
                    Tuple.Create("SubmodelElementCollection", fIdx.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    Tuple.Create("SubmodelElementList", "Works"),
                    Tuple.Create("SubmodelElementCollection", wIdx.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    Tuple.Create("SubmodelElementList", "Calls"),
                    Tuple.Create("SubmodelElementCollection", pos.ToString(System.Globalization.CultureInfo.InvariantCulture))
                }));
            }
        }

        internal sealed partial class InterlockNodeBuilderPlain : OptimizedClosures.FSharpFunc<int, IrInterlockSpec, AasElementNode>
        {
            /// <summary>
            /// Set once by the constructor and only stored here.
            /// </summary>
            public bool leanMode;

            internal InterlockNodeBuilderPlain(bool leanMode)
            {
                this.leanMode = leanMode;
            }
        }
    }
}
