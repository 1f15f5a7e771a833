using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// The compile entry points: a DS2 source and its compiled Plant programs become one sealed
/// SilsProgram (work plans, call plans, observes, guards, ports and the canonical manifest with
/// its SHA-256), optionally with initial product bindings, a Call lifecycle and a production or
/// assembly policy; scene binding and plant model package validation.
/// </summary>
public static partial class SilsIrCompiler
{
    internal const string ProgramSchema = "melronor-sils-program/1";

    internal const string PlantModelPackageSchema = "melronor-plant-model-package/1";

    internal static readonly Regex hashPattern = new Regex("^sha256:[a-f0-9]{64}$", RegexOptions.Compiled);

    /// <summary>A relative path of clean segments: no leading slash, no "." or ".." segment.</summary>
    internal static readonly Regex relativePathPattern = new Regex("^(?!/)(?!.*(?:^|/)\\.{1,2}(?:/|$))[A-Za-z0-9._-]+(?:/[A-Za-z0-9._-]+)*$", RegexOptions.Compiled);

    public static SilsProgram compileWithOptions(string source, FSharpList<PlantProgram> plants, string entryReference, SilsExecutionOptions options) =>
        compileBound(source, plants, entryReference, options, FSharpList<SilsProductBinding>.Empty, null, null, null);

    public static SilsProgram compileWithProductBindings(string source, FSharpList<PlantProgram> plants, string entryReference, SilsExecutionOptions options, FSharpList<SilsProductBinding> productBindings) =>
        compileBound(source, plants, entryReference, options, productBindings, null, null, null);

    public static SilsProgram compileWithLifecycle(string source, FSharpList<PlantProgram> plants, string entryReference, SilsExecutionOptions options, FSharpList<SilsProductBinding> productBindings, SilsLifecyclePolicy lifecycle) =>
        compileBound(source, plants, entryReference, options, productBindings, FSharpOption<SilsLifecyclePolicy>.Some(lifecycle), null, null);

    public static SilsProgram compileWithProduction(string source, FSharpList<PlantProgram> plants, string entryReference, SilsExecutionOptions options, SilsLifecyclePolicy lifecycle, SilsProductionPolicy production) =>
        compileBound(source, plants, entryReference, options, FSharpList<SilsProductBinding>.Empty, FSharpOption<SilsLifecyclePolicy>.Some(lifecycle), FSharpOption<SilsProductionPolicy>.Some(production), null);

    public static SilsProgram compileWithAssemblyProduction(string source, FSharpList<PlantProgram> plants, string entryReference, SilsExecutionOptions options, SilsLifecyclePolicy lifecycle, SilsAssemblyPolicy assembly) =>
        compileBound(source, plants, entryReference, options, FSharpList<SilsProductBinding>.Empty, FSharpOption<SilsLifecyclePolicy>.Some(lifecycle), null, FSharpOption<SilsAssemblyPolicy>.Some(assembly));

    /// <summary>Binds the complete scene to a compiled program (see bindSceneChecked).</summary>
    public static SilsProgram bindScene(SilsProgram program, FSharpList<SilsSceneBinding> bindings) =>
        bindSceneChecked(program, bindings, null);

    public static SilsProgram compileBound(string source, FSharpList<PlantProgram> plants, string entryReference, SilsExecutionOptions options, FSharpList<SilsProductBinding> productBindings, FSharpOption<SilsLifecyclePolicy> lifecycle, FSharpOption<SilsProductionPolicy> production, FSharpOption<SilsAssemblyPolicy> assembly)
    {
        if (plants.IsEmpty || ListModule.Distinct(ListModule.Map(PlantProgramInstanceId.Instance, plants)).Length != plants.Length)
        {
            throw new InvalidOperationException("SILS_EIDENTITY" + ": " + "One or more Plant programs with unique instance ids required");
        }
        // Each Plant program must recompile from its own canonical sources.
        FSharpList<PlantProgram> checkedPlants = ListModule.Map(FuncConvert.FromFunc<PlantProgram, PlantProgram>(PlantIrCompiler.validateCompiled), plants);
        AuthoringResult analysis = AuthoringEngine.analyze(source);
        SdfDocument sdf = CoreEngine.parseDs2ToSdf(source);
        ControlProjectIr ir = IrLowering.lowerSdfToIr(sdf, 10);
        string systemName = ir.ActiveSystems.IsEmpty ? "" : ir.ActiveSystems.Head;
        FSharpMap<string, IrWork> byId = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((IrWork w) => Tuple.Create(w.Id, w)), ir.Works));
        IrWork entry = byId[resolveWork(ir, systemName, entryReference)];
        // The Active scope: the Works of the active Systems and the passive Works their Calls drive.
        FSharpList<IrWork> activeWorks = ListModule.Filter(FuncConvert.FromFunc((IrWork w) => ListModule.Contains(w.SystemName, ir.ActiveSystems)), ir.Works);
        FSharpSet<string> active = new FSharpSet<string>(ListModule.Append(
            ListModule.Map(FuncConvert.FromFunc((IrWork w) => w.Id), activeWorks),
            ListModule.Collect(FuncConvert.FromFunc((IrWork w) => ListModule.Map(FuncConvert.FromFunc((IrCallSpec c) => c.TargetWorkId), w.CallBindings)), activeWorks)));
        if (!active.Contains(entry.Id))
        {
            throw new InvalidOperationException("SILS_EIDENTITY" + ": " + "Entry Work outside the Active scope: " + entryReference);
        }
        FSharpList<IrWork> scopeWorks = ListModule.Filter(FuncConvert.FromFunc((IrWork w) => active.Contains(w.Id)), ir.Works);
        FSharpList<PlantPort> ports = ListModule.Collect(FuncConvert.FromFunc((PlantProgram p) => p.Ports), checkedPlants);
        FSharpMap<string, PlantPort> inputs = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((PlantPort p) => Tuple.Create(p.Channel, p)), ListModule.Filter(FuncConvert.FromFunc((PlantPort p) => p.Direction.IsSensorOutput), ports)));
        FSharpMap<string, PlantPort> outputs = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((PlantPort p) => Tuple.Create(p.Channel, p)), ListModule.Filter(FuncConvert.FromFunc((PlantPort p) => p.Direction.IsActuatorInput), ports)));
        FSharpList<ScalarBinding> bindings = require(IrInputBindings.createWithAllProducts(ir));
        List<Tuple<string, ScalarExpression>> guards = new List<Tuple<string, ScalarExpression>>();
        // Work plans come first: call plans read them to keep one writer per output.
        FSharpMap<string, SilsWorkPlan> workPlans = MapModule.OfList(ListModule.Map(new ct(ir, bindings, guards, inputs, outputs, analysis), scopeWorks));
        FSharpList<SilsCallPlan> calls = ListModule.Collect(new da(byId, ir, inputs, outputs, bindings, guards, workPlans), scopeWorks);
        // One writer per output channel, unless the two writing Works are declared mutually exclusive.
        foreach (string channel in MapModule.Keys(outputs))
        {
            FSharpList<string> writers = ListModule.Append(
                ListModule.Choose(new dc(channel), MapModule.ToList(workPlans)),
                ListModule.Choose(new de(channel), calls));
            if (writers.Length > 1 && !(writers.Length == 2 && ListModule.Exists(new df(writers.Head, writers.Tail.Head), ir.Mutexes)))
            {
                throw new InvalidOperationException("SILS_EOWNER" + ": " + "Output has several unarbitrated writers: " + channel);
            }
        }
        FSharpList<SilsObserve> observes = ListModule.Choose(FuncConvert.FromFunc((IrScopedObserve o) => observe(ir, inputs, o)), ir.Observes);
        FSharpList<IrEdgeGroup> edges = ir.Edges;
        if (!productBindings.IsEmpty)
        {
            checkProductBindings(checkedPlants, productBindings, active, edges, ir);
        }
        if (production != null)
        {
            cae(checkedPlants, entryReference, lifecycle, productBindings, entry, active, byId, edges, ir, workPlans, production, null);
        }
        if (assembly != null)
        {
            checkAssembly(checkedPlants, entryReference, lifecycle, productBindings, production, entry, active, byId, edges, ir, assembly.Value);
        }
        FSharpMap<string, ScalarExpression> guardMap = MapModule.OfSeq(guards);
        JsonObject controlIr = record(ListModule.OfArray(new[]
        {
            Tuple.Create<string, JsonNode>("project", JsonSerializer.SerializeToNode(ir.ProjectName)),
            Tuple.Create<string, JsonNode>("languageVersion", JsonSerializer.SerializeToNode(ir.LanguageVersion)),
            Tuple.Create<string, JsonNode>("calls", array(ListModule.Collect(WorkCallsToJson.Instance, scopeWorks))),
            Tuple.Create<string, JsonNode>("edges", array(ListModule.Map(EdgeGroupToJson.Instance, edges))),
            Tuple.Create<string, JsonNode>("mutexes", JsonSerializer.SerializeToNode(ListModule.Map(MutexToTuple.Instance, ir.Mutexes))),
        }));
        JsonObject bindingPlan = record(ListModule.OfArray(new[]
        {
            Tuple.Create<string, JsonNode>("works", array(ListModule.Map(FuncConvert.FromFunc((Tuple<string, SilsWorkPlan> kv) => record(ListModule.OfArray(new[]
            {
                Tuple.Create<string, JsonNode>("id", JsonSerializer.SerializeToNode(kv.Item1)),
                Tuple.Create<string, JsonNode>("contact", JsonSerializer.SerializeToNode(kv.Item2.Contact)),
                Tuple.Create<string, JsonNode>("durationMs", JsonSerializer.SerializeToNode(kv.Item2.OwnDurationMs)),
                Tuple.Create<string, JsonNode>("inputs", array(ListModule.Map(InputTestToJson.Instance, kv.Item2.Inputs))),
                Tuple.Create<string, JsonNode>("outputs", array(ListModule.Map(OutputWriteToJson.Instance, kv.Item2.Outputs))),
            }))), MapModule.ToList(workPlans)))),
            Tuple.Create<string, JsonNode>("calls", array(ListModule.Map(CallPlanToJson.Instance, calls))),
            Tuple.Create<string, JsonNode>("plants", array(ListModule.Map(PlantProgramToJson.Instance, ListModule.SortBy(PlantProgramInstanceId.Instance, checkedPlants)))),
        }));
        string controlIrSha256 = hash(controlIr.ToJsonString());
        string bindingPlanSha256 = hash(bindingPlan.ToJsonString());
        string sourceHash = hash(source);
        JsonObject manifest = record(ListModule.OfArray(new[]
        {
            Tuple.Create<string, JsonNode>("schema", JsonSerializer.SerializeToNode(ProgramSchema)),
            Tuple.Create<string, JsonNode>("compilerVersion", JsonSerializer.SerializeToNode(Version)),
            Tuple.Create<string, JsonNode>("sourceHash", JsonSerializer.SerializeToNode(sourceHash)),
            Tuple.Create<string, JsonNode>("entryWorkId", JsonSerializer.SerializeToNode(entry.Id)),
            Tuple.Create<string, JsonNode>("activeScope", JsonSerializer.SerializeToNode(SetModule.ToList(active))),
            Tuple.Create<string, JsonNode>("controlIrSha256", JsonSerializer.SerializeToNode(controlIrSha256)),
            Tuple.Create<string, JsonNode>("bindingPlanSha256", JsonSerializer.SerializeToNode(bindingPlanSha256)),
            Tuple.Create<string, JsonNode>("plants", array(ListModule.Map(PlantProgramToJson.Instance, ListModule.SortBy(PlantProgramInstanceId.Instance, checkedPlants)))),
            Tuple.Create<string, JsonNode>("featurePlants", JsonSerializer.SerializeToNode(ListModule.Map(PlantProgramInstanceId.Instance, ListModule.Filter(HasProgram.Instance, checkedPlants)))),
            Tuple.Create<string, JsonNode>("executionOptions", record(ListModule.OfArray(new[]
            {
                Tuple.Create<string, JsonNode>("watchdogMs", JsonSerializer.SerializeToNode(options.WatchdogMs)),
                Tuple.Create<string, JsonNode>("sensorSequences", array(ListModule.Map(SensorSequenceToJson.Instance, options.SensorSequences))),
            }))),
            Tuple.Create<string, JsonNode>("productBindings", array(ListModule.Map(ProductBindingToJson.Instance, ListModule.SortBy(ProductBindingId.Instance, productBindings)))),
            Tuple.Create<string, JsonNode>("callLifecycle", lifecycle == null ? null : record(ListModule.OfArray(new[]
            {
                Tuple.Create<string, JsonNode>("profile", JsonSerializer.SerializeToNode(lifecycle.Value.Profile)),
                Tuple.Create<string, JsonNode>("ackMode", JsonSerializer.SerializeToNode(lifecycle.Value.AckMode)),
                Tuple.Create<string, JsonNode>("maxPendingPerDevice", JsonSerializer.SerializeToNode(lifecycle.Value.MaxPendingPerDevice)),
            }))),
            Tuple.Create<string, JsonNode>("production", production == null ? null : record(ListModule.OfArray(new[]
            {
                Tuple.Create<string, JsonNode>("profile", JsonSerializer.SerializeToNode(production.Value.Profile)),
                Tuple.Create<string, JsonNode>("featurePlants", JsonSerializer.SerializeToNode(ListModule.Map(PlantProgramInstanceId.Instance, ListModule.Filter(HasProgramForProduction.Instance, checkedPlants)))),
                Tuple.Create<string, JsonNode>("bindings", array(ListModule.Map(new ProductionBindingToJson(), ListModule.SortBy(FuncConvert.FromFunc<SilsProductionBinding, string>(productBindingId), production.Value.Bindings)))),
            }))),
            Tuple.Create<string, JsonNode>("assemblyProduction", assembly == null ? null : record(ListModule.OfArray(new[]
            {
                Tuple.Create<string, JsonNode>("profile", JsonSerializer.SerializeToNode(assembly.Value.Profile)),
                Tuple.Create<string, JsonNode>("components", array(ListModule.Map(FuncConvert.FromFunc<SilsAssemblyComponentBinding, JsonObject>(serializeComponentBinding), ListModule.SortBy(FuncConvert.FromFunc<SilsAssemblyComponentBinding, string>(componentBindingId), assembly.Value.Components)))),
                Tuple.Create<string, JsonNode>("assemblies", array(ListModule.Map(FuncConvert.FromFunc<SilsAssemblyProductBinding, JsonObject>(serializeAssemblyBinding), ListModule.SortBy(FuncConvert.FromFunc<SilsAssemblyProductBinding, string>(assemblyBindingId), assembly.Value.Assemblies)))),
            }))),
            Tuple.Create<string, JsonNode>("sceneBindings", new JsonArray()),
        }));
        string manifestJson = manifest.ToJsonString();
        return new SilsProgram(ProgramSchema, Version, source, sourceHash, entry.Id, active, ir, workPlans, calls, observes, guardMap, inputs, outputs, checkedPlants, bindingPlanSha256, controlIrSha256, manifestJson, hash(manifestJson), options, FSharpList<SilsSceneBinding>.Empty, productBindings, lifecycle, production, assembly);
    }

    /// <summary>
    /// An Observe written as a block binds one plant input (bindPredicateObserve); one that aliases
    /// a Work reads that Work's finish; one with an address is kept by address; any other has no
    /// runtime source.
    /// </summary>
    internal static FSharpOption<SilsObserve> observe(ControlProjectIr ir, FSharpMap<string, PlantPort> inputs, IrScopedObserve o)
    {
        FSharpOption<string> text = o.Declaration.SourceExprOpt;
        if (o.Declaration.AddressOpt == null && text != null && text.Value.TrimStart().StartsWith("{", StringComparison.Ordinal))
        {
            return FSharpOption<SilsObserve>.Some(bindPredicateObserve(inputs, o, text.Value, null));
        }
        FSharpOption<IrWork> alias = ClosedInitialGuard.aliasTarget(ir, o);
        if (alias != null)
        {
            return FSharpOption<SilsObserve>.Some(new SilsObserve(o.QualifiedName, null, false, FSharpOption<string>.Some(alias.Value.Id), null));
        }
        if (o.Declaration.AddressOpt != null)
        {
            return FSharpOption<SilsObserve>.Some(new SilsObserve(o.QualifiedName, null, false, null, o.Declaration.AddressOpt));
        }
        return null;
    }

    /// <summary>
    /// Initial product bindings: unique ids, roots and physical bodies, a one-to-one transfer
    /// graph, and for each binding explicit identities, a known product type and Plant instance,
    /// a physical body on one of its conveyors, and a route from Entry to Terminal in the Active scope.
    /// </summary>
    internal static void checkProductBindings(FSharpList<PlantProgram> plants, FSharpList<SilsProductBinding> productBindings, FSharpSet<string> active, FSharpList<IrEdgeGroup> edges, ControlProjectIr ir)
    {
        foreach (FSharpList<string> keys in new[] { ListModule.Map(dh.ccg, productBindings), ListModule.Map(di.cch, productBindings), ListModule.Map(dj.cci, productBindings) })
        {
            if (ListModule.Distinct(keys).Length != keys.Length)
            {
                throw new InvalidOperationException("SILS_EPRODUCTION" + ": " + "Unique binding, root and physical body required");
            }
        }
        if (ListModule.Exists(dg.ccf, edges))
        {
            throw new InvalidOperationException("SILS_EPRODUCTION" + ": " + "Fork and join transfers require a production profile");
        }
        foreach (SilsProductBinding b in productBindings)
        {
            if (ListModule.Exists(dl.cck, ListModule.OfArray(new[] { b.Id, b.InstanceId, b.PhysicalProductId, b.ProductType, b.EntryWorkId, b.TerminalWorkId })) || b.RootId <= 0)
            {
                throw new InvalidOperationException("SILS_EPRODUCTION" + ": " + "Explicit positive root and product identities required");
            }
            if (!ListModule.Exists(new dm(b), ir.Products))
            {
                throw new InvalidOperationException("SILS_EPRODUCTION" + ": " + "Unknown logical product type");
            }
            FSharpOption<PlantProgram> inst = ListModule.TryFind(new dn(b), plants);
            if (inst == null)
            {
                throw new InvalidOperationException("SILS_EPRODUCTION" + ": " + "Unknown physical instance");
            }
            FSharpList<PlantConveyor> lanes = inst.Value.Features == null ? FSharpList<PlantConveyor>.Empty : inst.Value.Features.Value.Conveyors;
            if (!ListModule.Exists(new dq(b), ListModule.Collect(dp.ccl, lanes)))
            {
                throw new InvalidOperationException("SILS_EPRODUCTION" + ": " + "Unknown physical product body");
            }
            if (!active.Contains(b.EntryWorkId) || !active.Contains(b.TerminalWorkId) || !reachesConveyor(edges, b, SetModule.Empty<string>(), b.EntryWorkId))
            {
                throw new InvalidOperationException("SILS_EPRODUCTION" + ": " + "Product route from Entry to Terminal in the Active scope required");
            }
        }
    }

    /// <summary>
    /// Bounded assembly: the exact profile with a Call lifecycle and no other product policy,
    /// unique component and assembly ids, roots and bodies, no self transfer, each component named
    /// as the parent of exactly one assembly, component prep routes (cah) apart from assembly
    /// routes (cai), and each assembly conveyor chain from entry to exit (collectAssemblyChain).
    /// </summary>
    internal static void checkAssembly(FSharpList<PlantProgram> plants, string entryReference, FSharpOption<SilsLifecyclePolicy> lifecycle, FSharpList<SilsProductBinding> productBindings, FSharpOption<SilsProductionPolicy> production, IrWork entry, FSharpSet<string> active, FSharpMap<string, IrWork> byId, FSharpList<IrEdgeGroup> edges, ControlProjectIr ir, SilsAssemblyPolicy policy)
    {
        if (!string.Equals(policy.Profile, "BOUNDED_PHYSICAL_ASSEMBLY_GENEALOGY_1") || lifecycle == null || !productBindings.IsEmpty || production != null || policy.Components.IsEmpty || policy.Assemblies.IsEmpty)
        {
            throw new InvalidOperationException("SILS_EASSEMBLY" + ": " + "Assembly production requires its explicit profile, Call lifecycle, components and assemblies, and no other product bindings");
        }
        FSharpList<FSharpList<string>> keyLists = ListModule.OfArray(new[]
        {
            ListModule.Append(ListModule.Map(ex.ccv, policy.Components), ListModule.Map(ey.ccw, policy.Assemblies)),
            ListModule.Map(fd.cdb, ListModule.Append(ListModule.Map(ez.ccx, policy.Components), ListModule.Map(fa.ccy, policy.Assemblies))),
            ListModule.Append(ListModule.Map(fb.ccz, policy.Components), ListModule.Map(fc.cda, policy.Assemblies)),
        });
        foreach (FSharpList<string> keys in keyLists)
        {
            if (ListModule.Distinct(keys).Length != keys.Length)
            {
                throw new InvalidOperationException("SILS_EASSEMBLY" + ": " + "Unique binding, root and physical body required");
            }
        }
        FSharpMap<string, SilsAssemblyComponentBinding> components = MapModule.OfList(ListModule.Map(fe.cdc, policy.Components));
        FSharpList<string> parents = ListModule.Map(fh.cde, ListModule.Collect(fg.cdd, policy.Assemblies));
        if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(ListModule.Sort(parents), ListModule.Sort(ListModule.Map(fi.cdf, policy.Components))))
        {
            throw new InvalidOperationException("SILS_EASSEMBLY" + ": " + "Every component must be the parent of exactly one assembly");
        }
        FSharpList<IrEdgeGroup> transferEdges = ListModule.Filter(fj.cdg, edges);
        if (ListModule.Exists(fk.cdh, transferEdges))
        {
            throw new InvalidOperationException("SILS_EASSEMBLY" + ": " + "Self transfer unsupported in assembly production");
        }
        FSharpList<Tuple<string, FSharpSet<string>>> prep = ListModule.Map(new fw(plants, entryReference, entry, active, byId, edges, ir, transferEdges), policy.Components);
        FSharpSet<string> allPrepWorks = SetModule.UnionMany(ListModule.Map(FuncConvert.FromFunc((Tuple<string, FSharpSet<string>> t) => t.Item2), prep));
        foreach (SilsAssemblyProductBinding a in policy.Assemblies)
        {
            if (ListModule.Exists(fl.cdi, ListModule.OfArray(new[] { a.Id, a.InstanceId, a.PhysicalProductId, a.ProductType, a.LotId, a.MarriageWorkId, a.TerminalWorkId, a.CarrierStagingConveyorId, a.EntryConveyorId, a.ExitConveyorId, a.MarriageSensorId, a.ExitSensorId })) || a.RootId <= 0)
            {
                throw new InvalidOperationException("SILS_EASSEMBLY" + ": " + "Explicit positive assembly root and identities required");
            }
            foreach (SilsAssemblyParentRef p in a.ParentComponents)
            {
                if (!components.ContainsKey(p.ComponentBindingId) || !string.Equals(components[p.ComponentBindingId].Role, p.Role))
                {
                    throw new InvalidOperationException("SILS_EASSEMBLY" + ": " + "Unknown parent component or role: " + p.ComponentBindingId);
                }
            }
            cai(active, byId, transferEdges, allPrepWorks, a, SetModule.Empty<string>(), SetModule.Empty<string>(), a.MarriageWorkId);
            FSharpOption<PlantProgram> inst = ListModule.TryFind(FuncConvert.FromFunc((PlantProgram p) => string.Equals(p.InstanceId, a.InstanceId)), plants);
            if (inst == null)
            {
                throw new InvalidOperationException("SILS_EASSEMBLY" + ": " + "Unknown assembly Plant instance: " + a.InstanceId);
            }
            FSharpList<PlantConveyor> lanes = inst.Value.Features == null ? FSharpList<PlantConveyor>.Empty : inst.Value.Features.Value.Conveyors;
            collectAssemblyChain(a, lanes, caj(lanes, a.ExitConveyorId), SetModule.Empty<string>(), caj(lanes, a.EntryConveyorId));
        }
    }

    /// <summary>
    /// Checks a plant model package (its schema, exact keys, ids, clean module path, SHA-256 pins
    /// and joint projections) and computes its content hash over the canonical JSON without the
    /// top-level packageSha256.
    /// </summary>
    public static ValidatedPlantModelPackage validatePlantModelPackage(JsonNode package)
    {
        const string label = "package";
        JsonObject o = expectObject(label, package);
        expectKeys(label, ListModule.OfArray(new[] { "schema", "packageId", "packageSha256", "assetTypeId", "modulePath", "sourceSha256", "deliverySha256", "modelSha256", "projection" }), o);
        requireEquals(label, o, "schema", PlantModelPackageSchema);
        string packageId = requireString(label, o, "packageId");
        string packageSha256 = requireHash(hashPattern, label, o, "packageSha256");
        string assetTypeId = requireString(label, o, "assetTypeId");
        string modulePath = requireRelativePath(relativePathPattern, label, o, "modulePath");
        string sourceSha256 = requireHash(hashPattern, label, o, "sourceSha256");
        string deliverySha256 = requireHash(hashPattern, label, o, "deliverySha256");
        string modelSha256 = requireHash(hashPattern, label, o, "modelSha256");
        if (!(requireKey(label, o, "projection") is JsonArray items))
        {
            return sceneFail<ValidatedPlantModelPackage>(label + ".projection must be a JSON array");
        }
        List<SilsJointProjection> projection = new List<SilsJointProjection>();
        foreach (JsonNode item in items)
        {
            const string itemLabel = "package.projection[]";
            JsonObject p = expectObject(itemLabel, item);
            expectKeys(itemLabel, ListModule.OfArray(new[] { "jointId", "assetJointId", "unit", "gain", "offset" }), p);
            projection.Add(new SilsJointProjection(requireString(itemLabel, p, "jointId"), requireString(itemLabel, p, "assetJointId"), PlantIrCompiler.unit(itemLabel + ".unit", p["unit"]), requireNumber(itemLabel, p, "gain"), requireNumber(itemLabel, p, "offset")));
        }
        StringBuilder sb = new StringBuilder();
        canonicalJson(sb, true, o);
        return new ValidatedPlantModelPackage(packageId, packageSha256, assetTypeId, modulePath, sourceSha256, deliverySha256, modelSha256, hash(sb.ToString()), SeqModule.ToList(projection));
    }

    internal static double requireNumber(string label, JsonObject o, string key)
    {
        JsonNode node = requireKey(label, o, key);
        if (node == null || node.GetValueKind() != JsonValueKind.Number || !double.IsFinite(node.GetValue<double>()))
        {
            return sceneFail<double>(label + "." + key + " must be a finite number");
        }
        return node.GetValue<double>();
    }

    /// <summary>
    /// Canonical JSON: object keys sorted ordinally (the top-level packageSha256 left out when
    /// asked), no whitespace, strings and numbers in their ECMAScript form.
    /// </summary>
    internal static void canonicalJson(StringBuilder sb, bool excludeTopLevelPackageSha, JsonNode node)
    {
        switch (node)
        {
            case null:
                sb.Append("null");
                return;
            case JsonObject obj:
                sb.Append('{');
                bool first = true;
                foreach (KeyValuePair<string, JsonNode> kv in SeqModule.SortWith(FuncConvert.FromFunc((KeyValuePair<string, JsonNode> a, KeyValuePair<string, JsonNode> b) => string.CompareOrdinal(entryKey(a), entryKey(b))), obj))
                {
                    if (!keepKey(excludeTopLevelPackageSha, kv.Key))
                    {
                        continue;
                    }
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    ecmaString(sb, kv.Key);
                    sb.Append(':');
                    canonicalJson(sb, false, kv.Value);
                }
                sb.Append('}');
                return;
            case JsonArray arr:
                sb.Append('[');
                for (int i = 0; i < arr.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    canonicalJson(sb, false, arr[i]);
                }
                sb.Append(']');
                return;
        }
        switch (node.GetValueKind())
        {
            case JsonValueKind.String:
                ecmaString(sb, node.GetValue<string>());
                return;
            case JsonValueKind.Number:
                ecmaNumber(sb, node.GetValue<double>());
                return;
            case JsonValueKind.True:
                sb.Append("true");
                return;
            case JsonValueKind.False:
                sb.Append("false");
                return;
            default:
                sb.Append("null");
                return;
        }
    }
}
