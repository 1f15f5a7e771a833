using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

/// <summary>
/// Product flow views of a project: which command works admit which product, the flows that carry
/// products, their complete and scrap sinks, the fork peers of each sink and the product spec
/// expected at each flow target.
/// </summary>
public static partial class ClosedInitialGuard
{
    internal sealed partial class EdgeGroupPairs
    {
        /// <summary>Every source of the group paired with every target that is not an exit.</summary>
        public override FSharpList<Tuple<string, string>> Invoke(IrEdgeGroup edge) =>
            ListModule.Collect(
                FuncConvert.FromFunc<EndpointItem, FSharpList<Tuple<string, string>>>(s =>
                    ListModule.Map(FuncConvert.FromFunc<EndpointItem, Tuple<string, string>>(t => new Tuple<string, string>(s.Ref, t.Ref)), ListModule.Filter(IsNonExitTarget.Instance, edge.Targets))),
                edge.Sources);
    }

    /// <summary>
    /// Fills a product's field map from the environment's token fields: each product field the
    /// product declares takes its token register value (encoded as the join register holds it).
    /// A null product overlays every token field.
    /// </summary>
    internal sealed class ProductFieldInitialOverlay : OptimizedClosures.FSharpFunc<FSharpMap<string, ScalarValue>, IrScalarField, FSharpMap<string, ScalarValue>>
    {
        public GuardEnvironment env;
        public IrProductSchema prod;

        internal ProductFieldInitialOverlay(GuardEnvironment env, IrProductSchema prod)
        {
            this.env = env;
            this.prod = prod;
        }

        public override FSharpMap<string, ScalarValue> Invoke(FSharpMap<string, ScalarValue> acc, IrScalarField field)
        {
            if (prod != null && !ListModule.Exists(FuncConvert.FromFunc<IrScalarField, bool>(f => string.Equals(f.Name, field.Name)), prod.Fields))
            {
                return acc;
            }
            foreach (Tuple<string, ScalarKind, ScalarValue> slot in tokenFieldSlot(env, field, null))
            {
                acc = MapModule.Add(slot.Item1, slot.Item3, acc);
            }
            return acc;
        }
    }

    /// <summary>
    /// Each API with its prefix (the declaring system, None for an unscoped API), the system name,
    /// its command works and the works that report its status.
    /// </summary>
    internal static FSharpList<Tuple<FSharpOption<string>, ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>>> resolveScopedApiCommandAndObserveWorks(ControlProjectIr ir)
    {
        FSharpList<Tuple<FSharpOption<string>, ApiDecl>> apis = ir.ScopedApis.IsEmpty
            ? ListModule.Map(UnprefixedApi.Instance, ir.Apis)
            : ListModule.Map(PrefixedApi.Instance, ir.ScopedApis);
        return ListModule.Map(
            FuncConvert.FromFunc<Tuple<FSharpOption<string>, ApiDecl>, Tuple<FSharpOption<string>, ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>>>(entry =>
            {
                FSharpOption<string> prefixOpt = entry.Item1;
                ApiDecl api = entry.Item2;
                // The command reference wins over the shortcut, as when the rounds are lowered.
                FSharpOption<string> trigger = api.CommandRef ?? api.ShortcutRef;
                FSharpList<IrWork> commandWorks;
                if (trigger != null)
                {
                    FSharpList<string> segments = ListModule.Reverse(ListModule.OfSeq(trigger.Value.Split('.').Select(s => s.Trim())));
                    commandWorks = ListModule.Filter(new ActiveSystemWorkMatch(prefixOpt, null, segments), ir.Works);
                }
                else
                {
                    string roundSystem = prefixOpt == null ? "" : prefixOpt.Value;
                    commandWorks = ListModule.Distinct(ListModule.Choose(new RoundCommandWork(ir), ListModule.Filter(new RoundMatchesSystemApi(api, roundSystem), ListModule.Append(ir.ApiRounds, ir.ProductApiRounds))));
                }
                string sysName = prefixOpt != null ? prefixOpt.Value : commandWorks.IsEmpty ? "" : commandWorks.Head.SystemName;
                FSharpList<IrWork> observeWorks = ListModule.Distinct(ListModule.Collect(new ApiStatusWorks(ir, api), commandWorks));
                return Tuple.Create(prefixOpt, api, sysName, commandWorks, observeWorks);
            }),
            apis);
    }

    /// <summary>Product kind (the API's product name) of each command work of a product-bound API.</summary>
    public static FSharpMap<string, string> productKindOfCommandWork(ControlProjectIr ir)
    {
        var pairs = new List<Tuple<string, string>>();
        foreach (Tuple<ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>> entry in resolveApiCommandAndObserveWorks(ir))
        {
            FSharpOption<string> kind = apiTypeName(entry.Item1);
            if (kind == null)
                continue;
            foreach (IrWork cmd in entry.Item3)
                pairs.Add(Tuple.Create(cmd.Id, kind.Value));
        }
        return MapModule.OfSeq(pairs);
    }

    /// <summary>
    /// The declared initial value of each field of the named product, as written in the source
    /// (no snapshot, no register encoding). Fields without a usable initial are left out.
    /// </summary>
    public static FSharpMap<string, ScalarValue> productRawFieldInitialMap(ControlProjectIr ir, string productName)
    {
        if (string.IsNullOrEmpty(productName))
            return MapModule.Empty<string, ScalarValue>();
        FSharpFunc<IrProductSchema, bool> named = FuncConvert.FromFunc<IrProductSchema, bool>(p => string.Equals(p.Name, productName));
        FSharpOption<IrProductSchema> product = ListModule.TryFind(named, selectedProducts(ir)) ?? ListModule.TryFind(named, ir.Products);
        if (product == null)
            return MapModule.Empty<string, ScalarValue>();
        return MapModule.OfSeq(ListModule.Choose(
            FuncConvert.FromFunc<IrScalarField, FSharpOption<Tuple<string, ScalarValue>>>(f =>
            {
                FSharpOption<ScalarValue> value = tryFixedValue(f);
                return value == null ? null : FSharpOption<Tuple<string, ScalarValue>>.Some(Tuple.Create(f.Name, value.Value));
            }),
            product.Value.Fields));
    }

    /// <summary>Source to distinct non-exit targets over the live transfer edges.</summary>
    internal static FSharpMap<string, FSharpList<string>> productForwardAdjacency(ControlProjectIr ir) =>
        MapModule.OfList(ListModule.Map(DistinctSeconds.Instance, ListModule.GroupBy(EdgeSource.Instance, ListModule.Collect(EdgeGroupPairs.Instance, ListModule.Filter(IsActiveEdge.Instance, ir.Edges)))));

    /// <summary>
    /// The (system, flow) pairs that carry products: the flows of the product command works, and
    /// every flow a live transfer edge leads into from a flow already in the set.
    /// </summary>
    public static FSharpSet<Tuple<string, string>> productFlows(ControlProjectIr ir)
    {
        FSharpMap<string, string> kinds = productKindOfCommandWork(ir);
        FSharpMap<string, IrWork> byId = MapModule.OfList(ListModule.Map(WorkById.Instance, ir.Works));
        FSharpRef<FSharpSet<Tuple<string, string>>> flows = new FSharpRef<FSharpSet<Tuple<string, string>>>(
            new FSharpSet<Tuple<string, string>>(ListModule.Map(
                FuncConvert.FromFunc<IrWork, Tuple<string, string>>(w => Tuple.Create(w.SystemName, w.FlowName)),
                ListModule.Filter(FuncConvert.FromFunc<IrWork, bool>(w => kinds.ContainsKey(w.Id)), ir.Works))));
        FSharpFunc<IrWork, bool> inFlows = new InFlows(flows);
        FSharpMap<string, FSharpList<string>> forward = productForwardAdjacency(ir);
        while (true)
        {
            FSharpSet<Tuple<string, string>> next = flows.contents;
            foreach (IrWork w in ListModule.Filter(inFlows, ir.Works))
            {
                FSharpOption<FSharpList<string>> targets = MapModule.TryFind(w.Id, forward);
                if (targets == null)
                    continue;
                foreach (string t in targets.Value)
                {
                    FSharpOption<IrWork> tw = MapModule.TryFind(t, byId);
                    if (tw != null)
                        next = SetModule.Add(Tuple.Create(tw.Value.SystemName, tw.Value.FlowName), next);
                }
            }
            if (next.Count == flows.contents.Count)
                return next;
            flows.contents = next;
        }
    }

    /// <summary>Works of the product flows (in the active systems) that pass no product on.</summary>
    internal static FSharpList<IrWork> productFlowWorks(ControlProjectIr ir) =>
        ListModule.Filter(new InFlows(new FSharpRef<FSharpSet<Tuple<string, string>>>(productFlows(ir))), ListModule.Filter(new InActiveSet(new FSharpSet<string>(ir.ActiveSystems)), ir.Works));

    /// <summary>
    /// Works where a product completes: product-flow works reached by a normal (non-drop) transfer
    /// that transfer nothing further, and status works of product-bound APIs that are no transfer
    /// source.
    /// </summary>
    public static FSharpSet<string> productCompleteSinkWorks(ControlProjectIr ir)
    {
        FSharpList<string> flowSinks = ListModule.Map(IdOf.Instance, ListModule.Filter(
            FuncConvert.FromFunc<IrWork, bool>(w => ListModule.Exists(new HasNonDropTarget(w), ir.Edges) && !ListModule.Exists(new HasSource(w), ir.Edges)),
            productFlowWorks(ir)));
        FSharpList<string> statusSinks = ListModule.Collect(
            FuncConvert.FromFunc<Tuple<ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>>, FSharpList<string>>(entry =>
                apiTypeName(entry.Item1) == null
                    ? FSharpList<string>.Empty
                    : ListModule.Map(IdOf.Instance, ListModule.Filter(FuncConvert.FromFunc<IrWork, bool>(obsWork => !ListModule.Exists(new ObservedAsSource(obsWork), ir.Edges)), entry.Item4))),
            resolveApiCommandAndObserveWorks(ir));
        return new FSharpSet<string>(ListModule.Append(flowSinks, statusSinks));
    }

    /// <summary>Product-flow works that some transfer drops a product into (scrap).</summary>
    public static FSharpSet<string> productScrapSinkWorks(ControlProjectIr ir) =>
        new FSharpSet<string>(ListModule.Map(IdOf.Instance, ListModule.Filter(
            FuncConvert.FromFunc<IrWork, bool>(w => ListModule.Exists(new HasDropTarget(w), ir.Edges)),
            productFlowWorks(ir))));

    /// <summary>
    /// For each complete sink below a fork (a transfer to two or more non-exit targets), the other
    /// complete sinks reachable from the same fork source: the product leaves only when they are
    /// done too. Sinks below no fork are left out.
    /// </summary>
    public static FSharpMap<string, FSharpList<string>> forkReachablePeerWorksBySink(ControlProjectIr ir)
    {
        FSharpMap<string, FSharpList<string>> forward = productForwardAdjacency(ir);
        FSharpList<string> sinks = SetModule.ToList(productCompleteSinkWorks(ir));
        FSharpList<string> forkSources = ListModule.Distinct(ListModule.Collect(
            FuncConvert.FromFunc<IrEdgeGroup, FSharpList<string>>(ed =>
                ed.IsTransfer && !ed.IsSelfCycle && !ed.IsExplicitReset && ListModule.Filter(IsNonExitEndpoint.Instance, ed.Targets).Length >= 2
                    ? ListModule.Map(FuncConvert.FromFunc<EndpointItem, string>(endpointRef), ed.Sources)
                    : FSharpList<string>.Empty),
            ir.Edges));
        var result = new List<Tuple<string, FSharpList<string>>>();
        foreach (string sid in sinks)
        {
            FSharpList<string> peers = ListModule.Distinct(ListModule.Collect(
                FuncConvert.FromFunc<string, FSharpList<string>>(src =>
                    reaches(forward, src, sid)
                        ? ListModule.Filter(FuncConvert.FromFunc<string, bool>(tid => !string.Equals(tid, sid) && reaches(forward, src, tid)), sinks)
                        : FSharpList<string>.Empty),
                forkSources));
            if (!peers.IsEmpty)
                result.Add(Tuple.Create(sid, peers));
        }
        return MapModule.OfSeq(result);
    }

    /// <summary>
    /// Product spec expected at each flow target: the target is reached through live transfers
    /// from the command works of exactly one product kind. Targets reached by several kinds, and
    /// kinds naming no declared product, are left out.
    /// </summary>
    public static FSharpMap<string, int> flowExitProductSpec(ControlProjectIr ir)
    {
        FSharpMap<string, FSharpList<string>> forward = productForwardAdjacency(ir);
        FSharpList<string> targets = ListModule.Distinct(ListModule.Collect(FuncConvert.FromFunc<Tuple<string, FSharpList<string>>, FSharpList<string>>(e => e.Item2), MapModule.ToList(forward)));
        FSharpList<Tuple<string, string>> reached = ListModule.Collect(
            FuncConvert.FromFunc<Tuple<string, string>, FSharpList<Tuple<string, string>>>(cmd =>
                ListModule.Map(FuncConvert.FromFunc<string, Tuple<string, string>>(t => Tuple.Create(t, cmd.Item2)),
                    ListModule.Filter(FuncConvert.FromFunc<string, bool>(t => !string.Equals(t, cmd.Item1) && reaches(forward, cmd.Item1, t)), targets))),
            MapModule.ToList(productKindOfCommandWork(ir)));
        FSharpList<Tuple<string, string>> unambiguous = ListModule.Choose(
            FuncConvert.FromFunc<Tuple<string, FSharpList<string>>, FSharpOption<Tuple<string, string>>>(g =>
                g.Item2.Length == 1 ? FSharpOption<Tuple<string, string>>.Some(Tuple.Create(g.Item1, g.Item2.Head)) : null),
            ListModule.Map(DistinctSeconds.Instance, ListModule.GroupBy(FirstOfPair.Instance, reached)));
        return MapModule.OfList(ListModule.Choose(new ResolveByName(productSpecIndexByName(ir)), unambiguous));
    }
}
