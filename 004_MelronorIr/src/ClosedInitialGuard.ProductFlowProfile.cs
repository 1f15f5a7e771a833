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
            // A product's own declared value wins over the value the environment keeps for the
            // field name (another product may declare the same field with another value).
            FSharpOption<IrScalarField> own = prod == null ? null : ListModule.TryFind(FuncConvert.FromFunc<IrScalarField, bool>(f => string.Equals(f.Name, field.Name)), prod.Fields);
            foreach (Tuple<string, ScalarKind, ScalarValue> slot in tokenFieldSlot(env, field, null))
            {
                bool ownValue = own != null && own.Value.DefaultValue != null && own.Value.Errors.IsEmpty && own.Value.Kind != null && own.Value.Kind.Value.Equals(slot.Item2) && (slot.Item2.IsBooleanKind || slot.Item2.IsIntegerKind);
                acc = MapModule.Add(slot.Item1, ownValue ? own.Value.DefaultValue.Value : slot.Item3, acc);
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

    internal static FSharpOption<double> scalarNumber(ScalarValue value) => value switch
    {
        ScalarValue.IntegerValue i => FSharpOption<double>.Some(i.Item),
        ScalarValue.RealValue r => FSharpOption<double>.Some(r.Item),
        ScalarValue.LRealValue l => FSharpOption<double>.Some(l.Item),
        _ => null,
    };

    /// <summary>
    /// Whether a measured value meets an input statement's condition: a comparison against its
    /// literal, a closed numeric range, or membership in a literal set. Literals are read in the
    /// input's data type; one that does not parse is never met.
    /// </summary>
    internal static bool inputSatisfiedBy(AstInputSpec input, ScalarValue value)
    {
        ScalarKind kind = IoBindingBuilderV2.scalarKindOfTypeName(input.DataType);
        switch (input.Condition)
        {
            case AstInputCondition.InputCompare compare:
            {
                FSharpOption<ScalarValue> rhs = IoBindingBuilderV2.tryParseScalarLiteral(kind, compare.rhs);
                if (rhs == null)
                    return false;
                FSharpOption<double> a = scalarNumber(value), b = scalarNumber(rhs.Value);
                int order = a != null && b != null ? a.Value.CompareTo(b.Value) : LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(value, rhs.Value);
                bool equal = a != null && b != null ? a.Value == b.Value : value.Equals(rhs.Value);
                switch (compare.op)
                {
                    case "==": return equal;
                    case "!=": return !equal;
                    case "<": return order < 0;
                    case "<=": return order <= 0;
                    case ">": return order > 0;
                    case ">=": return order >= 0;
                    default: return false;
                }
            }
            case AstInputCondition.InputRange range:
            {
                FSharpOption<double> v = scalarNumber(value);
                FSharpOption<ScalarValue> lo = IoBindingBuilderV2.tryParseScalarLiteral(kind, range.lo), hi = IoBindingBuilderV2.tryParseScalarLiteral(kind, range.hi);
                if (v == null || lo == null || hi == null || scalarNumber(lo.Value) == null || scalarNumber(hi.Value) == null)
                    return false;
                return v.Value >= scalarNumber(lo.Value).Value && v.Value <= scalarNumber(hi.Value).Value;
            }
            case AstInputCondition.InputSet set:
                return ListModule.Exists(FuncConvert.FromFunc<string, bool>(item =>
                {
                    FSharpOption<ScalarValue> parsed = IoBindingBuilderV2.tryParseScalarLiteral(kind, item);
                    return parsed != null && (scalarNumber(value) != null && scalarNumber(parsed.Value) != null ? scalarNumber(value).Value == scalarNumber(parsed.Value).Value : value.Equals(parsed.Value));
                }), set.items);
            default:
                return false;
        }
    }

    /// <summary>
    /// Whether a guard of the work (when, skip when, while, an interlock or a Call guard) reads the
    /// token field; a guard that does not compile reads nothing.
    /// </summary>
    internal static bool readsTokenField(GuardEnvironment env, IrWork work, string field)
    {
        var referenced = new HashSet<string>(StringComparer.Ordinal);
        var programs = new[] { work.WhenExpr, work.SkipWhenExpr, work.WhileExpr }.Select(guard => workProgram(env, work, true, guard))
            .Concat(work.Interlocks.Select(interlock => workProgram(env, work, true, FSharpOption<string>.Some(interlock.Expr))))
            .Concat(work.CallBindings.SelectMany(call => new[] { callGuardProgram(env, work, call), callWhileGuardProgram(env, work, call) }));
        foreach (FSharpResult<GuardProgram, TypedInputError> program in programs)
            if (program.IsOk)
                collectReferencedFields(referenced, program.ResultValue);
        return referenced.Contains(field);
    }

    /// <summary>
    /// Fork write tracks: for each fork (one source, two or more non-exit targets over a live
    /// transfer) and each materialized token field written on two or more of its branches, the
    /// branch of every work (reachable from one branch target only) and the edges that join
    /// branches. The first item names a fork branch read, (field, writing work, reading work, fork
    /// source), when a guard of a work on one branch reads a field a work on another branch writes.
    /// </summary>
    internal static Tuple<FSharpOption<Tuple<string, IrWork, IrWork, string>>, FSharpList<ForkWriteTrack>> buildForkProfile(ControlProjectIr ir, GuardEnvironment env)
    {
        FSharpMap<string, FSharpList<string>> successors = productForwardAdjacency(ir);
        FSharpMap<string, IrWork> byId = MapModule.OfList(ListModule.Map(WorkById.Instance, ir.Works));
        FSharpList<string> materialized = ListModule.Map(FuncConvert.FromFunc<Tuple<string, ScalarKind, ScalarValue>, string>(extentName), materializedTokenFields(env));
        var tracks = new List<ForkWriteTrack>();
        FSharpOption<Tuple<string, IrWork, IrWork, string>> branchRead = null;
        foreach (IrEdgeGroup fork in ir.Edges)
        {
            FSharpList<EndpointItem> targets = ListModule.Filter(IsNonExitEndpoint.Instance, fork.Targets);
            if (!fork.IsTransfer || fork.IsSelfCycle || fork.IsExplicitReset || targets.Length < 2 || !isSingleOpenBranch(fork))
                continue;
            string forkSource = fork.Sources.Head.Ref;
            FSharpList<FSharpSet<string>> reached = ListModule.Map(FuncConvert.FromFunc<EndpointItem, FSharpSet<string>>(t => reachableFrom(successors, t.Ref)), targets);
            FSharpList<FSharpSet<string>> branches = ListModule.MapIndexed(FuncConvert.FromFunc<int, FSharpSet<string>, FSharpSet<string>>((i, b) => exclusiveMembers(reached, i, b)), reached);
            FSharpMap<string, int> branchOf = MapModule.OfSeq(branches.SelectMany((b, i) => b.Select(id => Tuple.Create(id, i))));
            FSharpList<int> joins = ListModule.OfSeq(ir.Edges
                .Where(e => e.IsTransfer && !e.IsReset && e.Sources.Select(src => MapModule.TryFind(src.Ref, branchOf)).Where(o => o != null).Select(o => o.Value).Distinct().Count() >= 2)
                .Select(e => e.EdgeIndex));
            foreach (string field in materialized)
            {
                var writers = branches.Select((b, i) => Tuple.Create(i, branchWorks(byId, b).Where(w => w.TokenOps.Any(op => string.Equals(op.Field, field))).ToList())).Where(t => t.Item2.Count > 0).ToList();
                var read = writers.SelectMany(t => t.Item2.SelectMany(w => branches.Where((b, j) => j != t.Item1).SelectMany(b => branchWorks(byId, b)).Where(r => readsTokenField(env, r, field)).Select(r => Tuple.Create(field, w, r, forkSource)))).FirstOrDefault();
                if (branchRead == null && read != null)
                    branchRead = FSharpOption<Tuple<string, IrWork, IrWork, string>>.Some(read);
                if (writers.Count < 2)
                    continue;
                tracks.Add(new ForkWriteTrack(fork.EdgeIndex, forkSource, field, branchOf, joins));
            }
        }
        return Tuple.Create(branchRead, ListModule.OfSeq(tracks));
    }
}
