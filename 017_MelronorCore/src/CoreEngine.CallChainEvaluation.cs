/*
 * Defines the F# function objects used in CoreEngine's call-chain evaluation: string builders for
 * interlocks and endpoints, curried formatter wrappers, projections that gather works from systems
 * and flows, and closures that evaluate call bindings. BindingTargetEval resolves each binding's
 * target reference and evaluates the resolved work through evalWork. It pairs the result with the
 * binding's call index and hands the same workMemo dictionary to every call. BindingEvalFunc and
 * BindingRootEval hold a binding map and a target-result map, both keyed by call index, and call
 * evalCallChain. BindingRootEval starts from an empty visited set, and UnvisitedBindingFilter
 * accepts only indices that are unvisited and have a binding.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Function object that turns an interlock declaration into a string of the form "&lt;dua
        /// result&gt;:&lt;reason&gt;", using the document and two dictionaries captured at
        /// construction.
        /// </summary>
        internal sealed class InterlockKeyOfDecl : FSharpFunc<InterlockDecl, string>
        {
            /// <summary>
            /// The document and both dictionaries are only passed on to dua on each call; nothing
            /// in this class writes to them.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public SdfDocument sdf;
            public Dictionary<string, string> refUidMap;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, string> varObsApiProdMap;

            [DebuggerNonUserCode]
            internal InterlockKeyOfDecl(SdfDocument sdf, Dictionary<string, string> refUidMap, Dictionary<string, string> varObsApiProdMap)
            {
                this.sdf = sdf;
                this.refUidMap = refUidMap;
                this.varObsApiProdMap = varObsApiProdMap;
            }

            /// <summary>
            /// The expression is always wrapped in Some before it reaches dua, so dua is never
            /// given None from here.
            /// </summary>
            public override string Invoke(InterlockDecl ilk)
            {
                // A new "%s:%s" formatter is built on every call, and FormatArgB1 then receives
                // its two string arguments through InvokeFast.
                var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s:%s"));
                FormatArgB1 clo = new FormatArgB1(format);
                string item = dua(sdf, refUidMap, varObsApiProdMap, FSharpOption<string>.Some(ilk.Expr));
                var name = ilk.ReasonOpt;
                // A missing reason is F# None, which is null at run time, so it is printed as an
                // empty string. If dua returns "a", no reason gives "a:" and reason "r" gives
                // "a:r".
                return FSharpFunc<string, string>.InvokeFast(clo, item, (FSharpOption<string>)name != null ? name.Value : "");
            }
        }

        internal sealed class RoleFormatTail : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal RoleFormatTail(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20) => clo2.Invoke(arg20);
        }

        /// <summary>
        /// Wraps a curried formatter that takes an EndpointRole and then a string. Applying the
        /// role returns a RoleFormatTail around the partial result instead of the bare closure.
        /// </summary>
        internal sealed class RoleFormat : FSharpFunc<EndpointRole, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<EndpointRole, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal RoleFormat(FSharpFunc<EndpointRole, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(EndpointRole arg10)
            {
                FSharpFunc<string, string> clo = clo1.Invoke(arg10);
                return new RoleFormatTail(clo);
            }
        }

        internal sealed class EndpointFormatTail : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal EndpointFormatTail(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20) => clo2.Invoke(arg20);
        }

        /// <summary>
        /// Applies the EndpointRole to the wrapped formatter and wraps the partial result in an
        /// EndpointFormatTail, which takes the remaining string.
        /// </summary>
        internal sealed class EndpointFormat : FSharpFunc<EndpointRole, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<EndpointRole, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal EndpointFormat(FSharpFunc<EndpointRole, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(EndpointRole arg10)
            {
                FSharpFunc<string, string> clo = clo1.Invoke(arg10);
                return new EndpointFormatTail(clo);
            }
        }

        /// <summary>
        /// Renders an endpoint item as its role and its resolved reference, joined by a colon.
        /// </summary>
        internal sealed class EndpointKeyOfItem : FSharpFunc<EndpointItem, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, string> refUidMap;

            [DebuggerNonUserCode]
            internal EndpointKeyOfItem(Dictionary<string, string> refUidMap)
            {
                this.refUidMap = refUidMap;
            }

            public override string Invoke(EndpointItem it)
            {
                // %A prints the role with F# structured formatting instead of a plain string
                // conversion, and %s takes the text returned by dty.
                FSharpFunc<EndpointRole, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<EndpointRole, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<EndpointRole, FSharpFunc<string, string>>, Unit, string, string, Tuple<EndpointRole, string>>("%A:%s"));
                // The role is applied first and the dty result second, matching the placeholder
                // order. refUidMap is handed to dty as it is.
                return FSharpFunc<EndpointRole, string>.InvokeFast(new EndpointFormat(format), it.Role, dty(refUidMap, it.Ref));
            }
        }

        /// <summary>
        /// Last stage of the three-string formatter chain: it applies the third string and returns
        /// the formatted text.
        /// </summary>
        internal sealed class Format3Tail : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo3;

            [DebuggerNonUserCode]
            internal Format3Tail(FSharpFunc<string, string> clo3)
            {
                this.clo3 = clo3;
            }

            public override string Invoke(string arg30) => clo3.Invoke(arg30);
        }

        /// <summary>
        /// Applies the second string and wraps the partial result so that one string argument
        /// remains.
        /// </summary>
        internal sealed class Format3Mid : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo2;

            [DebuggerNonUserCode]
            internal Format3Mid(FSharpFunc<string, FSharpFunc<string, string>> clo2)
            {
                this.clo2 = clo2;
            }

            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                FSharpFunc<string, string> clo = clo2.Invoke(arg20);
                return new Format3Tail(clo);
            }
        }

        /// <summary>
        /// Three-stage curried wrapper over a formatter that takes three strings. Each Invoke
        /// applies one argument and returns the next wrapper.
        /// </summary>
        internal sealed class Format3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

            [DebuggerNonUserCode]
            internal Format3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, string>> clo = clo1.Invoke(arg10);
                return new Format3Mid(clo);
            }
        }

        /// <summary>
        /// Last stage of the four-argument formatter chain: it applies the int and returns the
        /// finished string.
        /// </summary>
        internal sealed class Format4Tail : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> clo4;

            [DebuggerNonUserCode]
            internal Format4Tail(FSharpFunc<int, string> clo4)
            {
                this.clo4 = clo4;
            }

            public override string Invoke(int arg40) => clo4.Invoke(arg40);
        }

        /// <summary>
        /// Applies the third string and wraps the partial result so that only the int remains.
        /// </summary>
        internal sealed class Format4Third : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> clo3;

            [DebuggerNonUserCode]
            internal Format4Third(FSharpFunc<string, FSharpFunc<int, string>> clo3)
            {
                this.clo3 = clo3;
            }

            public override FSharpFunc<int, string> Invoke(string arg30)
            {
                FSharpFunc<int, string> clo = clo3.Invoke(arg30);
                return new Format4Tail(clo);
            }
        }

        /// <summary>
        /// Applies the second string and hands back a Format4Third for the remaining string and
        /// int.
        /// </summary>
        internal sealed class Format4Second : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> clo2;

            [DebuggerNonUserCode]
            internal Format4Second(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> clo2)
            {
                this.clo2 = clo2;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<int, string>> clo = clo2.Invoke(arg20);
                return new Format4Third(clo);
            }
        }

        /// <summary>
        /// Curried wrapper over a formatter that takes three strings and then an int, with one
        /// wrapper object per stage.
        /// </summary>
        internal sealed class Format4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> clo1;

            [DebuggerNonUserCode]
            internal Format4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> clo = clo1.Invoke(arg10);
                return new Format4Second(clo);
            }
        }

        /// <summary>
        /// Stateless projection from a flow to its list of works. The shared Instance is reused so
        /// no new function object is allocated per use.
        /// </summary>
        internal sealed class FlowWorksFunc : FSharpFunc<FlowDecl, FSharpList<WorkDecl>>
        {
            internal static readonly FlowWorksFunc Instance = new FlowWorksFunc();

            [DebuggerNonUserCode]
            internal FlowWorksFunc()
            {
            }

            public override FSharpList<WorkDecl> Invoke(FlowDecl f) => f.Works;
        }

        internal sealed class SystemWorksFunc : FSharpFunc<SystemDecl, FSharpList<WorkDecl>>
        {
            internal static readonly SystemWorksFunc Instance = new SystemWorksFunc();

            [DebuggerNonUserCode]
            internal SystemWorksFunc()
            {
            }

            /// <summary>
            /// A system's own works come first, followed by every flow's works joined in the order
            /// of s.Flows. Works [A] with flows [B] and [C, D] give [A; B; C; D]. Nothing is
            /// removed, so a work listed in both places appears twice.
            /// </summary>
            public override FSharpList<WorkDecl> Invoke(SystemDecl s) => Operators.op_Append(s.Works, ListModule.Collect(FlowWorksFunc.Instance, s.Flows));
        }

        /// <summary>
        /// Stateless function that pairs a binding with its call index, giving (CallIndex, binding)
        /// tuples that can be keyed by index.
        /// </summary>
        internal sealed class BindingIndexPairFunc : FSharpFunc<CallBindingDecl, Tuple<int, CallBindingDecl>>
        {
            internal static readonly BindingIndexPairFunc Instance = new BindingIndexPairFunc();

            [DebuggerNonUserCode]
            internal BindingIndexPairFunc()
            {
            }

            public override Tuple<int, CallBindingDecl> Invoke(CallBindingDecl cb) => new Tuple<int, CallBindingDecl>(cb.CallIndex, cb);
        }

        /// <summary>
        /// Evaluates the work targeted by one call binding of work w and returns that result paired
        /// with the binding's call index. The fields carry the caller's context, so one instance
        /// can be mapped over all of w's bindings.
        /// </summary>
        internal sealed class BindingTargetEval : FSharpFunc<CallBindingDecl, Tuple<int, Tuple<int, int, int>>>
        {
            public SdfDocument sdf;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int dt;
            /// <summary>
            /// The same dictionary instance reaches every evalWork call, so any entries evalWork
            /// records are shared by all bindings and by the caller.
            /// </summary>
            public Dictionary<string, Tuple<int, int, int>> workMemo;
            public string sysName;
            public FSharpOption<string> flowOpt;
            public WorkDecl w;
            /// <summary>
            /// Passed to evalWork unchanged for each binding of this work.
            /// </summary>
            public FSharpSet<string> nextStack;

            [DebuggerNonUserCode]
            internal BindingTargetEval(SdfDocument sdf, int dt, Dictionary<string, Tuple<int, int, int>> workMemo, string sysName, FSharpOption<string> flowOpt, WorkDecl w, FSharpSet<string> nextStack)
            {
                this.sdf = sdf;
                this.dt = dt;
                this.workMemo = workMemo;
                this.sysName = sysName;
                this.flowOpt = flowOpt;
                this.w = w;
                this.nextStack = nextStack;
            }

            public override Tuple<int, Tuple<int, int, int>> Invoke(CallBindingDecl cb)
            {
                int item = cb.CallIndex;
                // The target is resolved from the calling work's system name, optional flow and
                // work name, together with the binding's call index and TargetRef.
                var tuple = resolveWorkCallReference(sdf, sysName, flowOpt, w.Name, cb.CallIndex, cb.TargetRef);
                Tuple<int, int, int> item2;
                // Tag 1 is the Error case of the F# Result. An unresolved target yields (0, 0, 0)
                // instead of stopping evaluation of the remaining bindings.
                if (tuple.Tag == 1)
                {
                    item2 = new Tuple<int, int, int>(0, 0, 0);
                }
                else
                {
                    // On success the result holds the target's system, optional flow and work. The
                    // flow is reduced to its name, or None, before evalWork runs.
                    WorkDecl item3 = tuple.ResultValue.Item3;
                    SystemDecl systemDecl = tuple.ResultValue.Item1;
                    FSharpOption<FlowDecl> item4 = tuple.ResultValue.Item2;
                    item2 = evalWork(sdf, dt, workMemo, nextStack, systemDecl.Name, item4 != null ? FSharpOption<string>.Some(item4.Value.Name) : null, item3);
                }
                // The result is keyed by the calling binding's own index, not by anything taken
                // from the target.
                return new Tuple<int, Tuple<int, int, int>>(item, item2);
            }
        }

        internal sealed class BindingEvalFunc : OptimizedClosures.FSharpFunc<FSharpSet<int>, int, Tuple<int, int, int>>
        {
            public FSharpMap<int, CallBindingDecl> cbByIdx;
            public FSharpMap<int, Tuple<int, int, int>> targetEvals;

            [DebuggerNonUserCode]
            internal BindingEvalFunc(FSharpMap<int, CallBindingDecl> cbByIdx, FSharpMap<int, Tuple<int, int, int>> targetEvals)
            {
                this.cbByIdx = cbByIdx;
                this.targetEvals = targetEvals;
            }

            /// <summary>
            /// Two-argument closure so evalCallChain can recurse with a growing visited set while
            /// cbByIdx and targetEvals stay fixed for the whole work.
            /// </summary>
            public override Tuple<int, int, int> Invoke(FSharpSet<int> visited, int idx) => evalCallChain(cbByIdx, targetEvals, visited, idx);
        }

        /// <summary>
        /// Predicate that picks the call indices still to follow: p must be missing from
        /// nextVisited and have a binding in cbByIdx. With visited {1} and bindings at {1, 2}, p =
        /// 2 passes, while p = 1 (already visited) and p = 3 (no binding) fail.
        /// </summary>
        internal sealed class UnvisitedBindingFilter : FSharpFunc<int, bool>
        {
            public FSharpMap<int, CallBindingDecl> cbByIdx;
            public FSharpSet<int> nextVisited;

            [DebuggerNonUserCode]
            internal UnvisitedBindingFilter(FSharpMap<int, CallBindingDecl> cbByIdx, FSharpSet<int> nextVisited)
            {
                this.cbByIdx = cbByIdx;
                this.nextVisited = nextVisited;
            }

            public override bool Invoke(int p) => !SetModule.Contains(p, nextVisited) && MapModule.ContainsKey(p, cbByIdx);
        }

        /// <summary>
        /// Starts evalCallChain at a binding's own call index with an empty visited set, so each
        /// root binding is walked without regard to the others.
        /// </summary>
        internal sealed class BindingRootEval : FSharpFunc<CallBindingDecl, Tuple<int, int, int>>
        {
            public FSharpMap<int, CallBindingDecl> cbByIdx;
            public FSharpMap<int, Tuple<int, int, int>> targetEvals;

            [DebuggerNonUserCode]
            internal BindingRootEval(FSharpMap<int, CallBindingDecl> cbByIdx, FSharpMap<int, Tuple<int, int, int>> targetEvals)
            {
                this.cbByIdx = cbByIdx;
                this.targetEvals = targetEvals;
            }

            public override Tuple<int, int, int> Invoke(CallBindingDecl cb) => evalCallChain(cbByIdx, targetEvals, SetModule.Empty<int>(), cb.CallIndex);
        }

        /// <summary>
        /// Keeps only the systems that isActiveSystem reports active, by name, for the document's
        /// project.
        /// </summary>
        internal sealed class ActiveSystemFilter : FSharpFunc<SystemDecl, bool>
        {
            public SdfDocument sdf;

            [DebuggerNonUserCode]
            internal ActiveSystemFilter(SdfDocument sdf)
            {
                this.sdf = sdf;
            }

            public override bool Invoke(SystemDecl s) => ProjectDeclModule.isActiveSystem(sdf.Project, s.Name);
        }

        /// <summary>
        /// Applies the same test as ActiveSystemFilter: a system passes when isActiveSystem reports
        /// its name active for the document's project.
        /// </summary>
        internal sealed class ActiveSystemPredicate : FSharpFunc<SystemDecl, bool>
        {
            public SdfDocument sdf;

            [DebuggerNonUserCode]
            internal ActiveSystemPredicate(SdfDocument sdf)
            {
                this.sdf = sdf;
            }

            public override bool Invoke(SystemDecl s) => ProjectDeclModule.isActiveSystem(sdf.Project, s.Name);
        }

        /// <summary>
        /// Sort key for node indices into the nodes array captured at construction.
        /// </summary>
        internal sealed class NodeOrderKey : FSharpFunc<int, Tuple<int, int>>
        {
            public WorkDecl[] nodes;

            [DebuggerNonUserCode]
            internal NodeOrderKey(WorkDecl[] nodes)
            {
                this.nodes = nodes;
            }

            /// <summary>
            /// Declaration order decides first and the array index breaks ties, so the order is
            /// fixed. Declaration orders [5, 2, 2] give keys (5,0), (2,1) and (2,2), which sort to
            /// indices 1, 2, 0.
            /// </summary>
            public override Tuple<int, int> Invoke(int i) => new Tuple<int, int>(nodes[i].DeclarationOrder, i);
        }

        /// <summary>
        /// Selects the node indices that inTopo does not yet mark as placed.
        /// </summary>
        internal sealed class NotInTopo : FSharpFunc<int, bool>
        {
            public bool[] inTopo;

            [DebuggerNonUserCode]
            internal NotInTopo(bool[] inTopo)
            {
                this.inTopo = inTopo;
            }

            /// <summary>
            /// The array is read on each call, so marks set after construction are taken into
            /// account.
            /// </summary>
            public override bool Invoke(int i) => !inTopo[i];
        }

        internal sealed partial class ProjectWhenEval : FSharpFunc<Tuple<string, FSharpOption<string>, FSharpList<WorkDecl>, FSharpList<CausalLink>>, Tuple<int, int, int>>
        {
            /// <summary>
            /// Shared context for mapping a tuple of a name, an optional name, a work list and
            /// causal links to an integer triple. workMemo is the same dictionary type that
            /// evalWork receives elsewhere in this class.
            /// </summary>
            public SdfDocument sdf;
            public int dt;
            public Dictionary<string, Tuple<int, int, int>> workMemo;

            [DebuggerNonUserCode]
            internal ProjectWhenEval(SdfDocument sdf, int dt, Dictionary<string, Tuple<int, int, int>> workMemo)
            {
                this.sdf = sdf;
                this.dt = dt;
                this.workMemo = workMemo;
            }
        }
    }
}
