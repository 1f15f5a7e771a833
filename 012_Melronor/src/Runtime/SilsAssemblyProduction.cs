/*
 * Provides the runtime checks for a bounded assembly-production model built on immutable F#
 * collections. buildTopology checks the policy against Profile and turns policy, IR transfer edges
 * and plant programs into lookup maps. recordRejection returns a new state rather than changing
 * the old one. summary recounts components and products and throws if the counts do not conserve.
 * CapturePhysicalProduct cross-checks one plant snapshot's identity, clock, body and photoeyes
 * before it records a physical reading. Every failure goes through fail, so it surfaces as an
 * InvalidOperationException prefixed with SILS_EASSEMBLY.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
namespace Melronor.Runtime {
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class SilsAssemblyProduction {
/// <summary>
/// buildTopology accepts a policy only when its Profile equals this constant exactly.
/// </summary>
[Literal]
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public const string Profile = "BOUNDED_PHYSICAL_ASSEMBLY_GENEALOGY_1";
/// <summary>
/// Always throws. The generic return type lets it stand in expression positions of any type, such
/// as the ternaries below.
/// </summary>
internal static T fail<T>(string text) => throw new InvalidOperationException("SILS_EASSEMBLY: " + text);
internal static void demand(bool condition, string text) { if (!condition) { fail<Unit>(text); } }

/// <summary>
/// Any phase that matches none of the four checks falls through to "Consumed".
/// </summary>
public static string componentPhaseText(SilsAssemblyComponentPhase _arg1)
{
    if (_arg1.IsComponentStaged) { return "Staged"; }
    if (_arg1.IsComponentPendingLogicalAdmission) { return "PendingLogicalAdmission"; }
    if (_arg1.IsComponentInProcess) { return "InProcess"; }
    if (_arg1.IsComponentReadyForMarriage) { return "ReadyForMarriage"; }
    return "Consumed";
}

/// <summary>
/// Any phase that matches none of the three checks falls through to "Exited".
/// </summary>
public static string assemblyPhaseText(SilsAssemblyPhase _arg1)
{
    if (_arg1.IsAssemblyAwaitingMarriage) { return "AwaitingMarriage"; }
    if (_arg1.IsAssemblyInProcess) { return "InProcess"; }
    if (_arg1.IsAssemblyExitQualified) { return "ExitQualified"; }
    return "Exited";
}

/// <summary>
/// Rejections are deduplicated by dedupKey. A repeat key leaves the state unchanged and returns no
/// events. A new key appends the rejection, records the key, and queues the event in pendingEvents
/// while also returning it.
/// </summary>
internal static Tuple<SilsAssemblyRejection, SilsAssemblyState, FSharpList<SilsAssemblyEvent>> recordRejection(string code, long scan, FSharpOption<string> workOpt, FSharpList<string> subjectIds, string dedupKey, string detail, SilsAssemblyState state)
{
    if (SetModule.Contains(dedupKey, state.rejectionKeys)) {
        FSharpOption<SilsAssemblyRejection> previous = ListModule.TryFind<SilsAssemblyRejection>(new RejectionMatcher(code, workOpt, subjectIds), state.rejections);
        // For a repeat key, the earlier rejection is found by code, work and subjects. If none
        // matches, a fresh rejection is returned but never stored.
        return new Tuple<SilsAssemblyRejection, SilsAssemblyState, FSharpList<SilsAssemblyEvent>>(previous == null ? new SilsAssemblyRejection(state.rejections.Length + 1, code, scan, workOpt, subjectIds, detail) : previous.Value, state, FSharpList<SilsAssemblyEvent>.Empty);
    }
    // The id is one past the current count, so with 3 stored rejections the new one gets id 4.
    SilsAssemblyRejection rejection = new SilsAssemblyRejection(state.rejections.Length + 1, code, scan, workOpt, subjectIds, detail);
    // Subject ids are joined with "+", so ["a"; "b"] becomes "a+b".
    SilsAssemblyEvent rejectionEvent = new SilsAssemblyEvent("PRODUCTION_REJECTION", StringModule.Concat("+", subjectIds), 0, scan, workOpt, null, code + ": " + detail);
    return new Tuple<SilsAssemblyRejection, SilsAssemblyState, FSharpList<SilsAssemblyEvent>>(rejection, new SilsAssemblyState(state.components, state.assemblies, state.workExecOwners, state.nextAdmissionOrder, state.lastObservedScan, state.lastCommittedScan, state.lastPhysical, Operators.op_Append<SilsAssemblyRejection>(state.rejections, FSharpList<SilsAssemblyRejection>.Cons(rejection, FSharpList<SilsAssemblyRejection>.Empty)), state.rejectionKeys.Add(dedupKey), Operators.op_Append<SilsAssemblyEvent>(state.pendingEvents, FSharpList<SilsAssemblyEvent>.Cons(rejectionEvent, FSharpList<SilsAssemblyEvent>.Empty))), FSharpList<SilsAssemblyEvent>.Cons(rejectionEvent, FSharpList<SilsAssemblyEvent>.Empty));
}

/// <summary>
/// Flattens both maps to lists, counts each phase with predicate filters, and checks the
/// conservation identities. Any failed identity throws instead of returning a summary.
/// </summary>
public static SilsAssemblySummary summary(SilsAssemblyState state)
{
    FSharpList<SilsAssemblyComponentItem> components = ListModule.Map<Tuple<string, SilsAssemblyComponentItem>, SilsAssemblyComponentItem>(ComponentFromTupleSelector.Shared, MapModule.ToList(state.components));
    FSharpList<SilsAssemblyItem> products = ListModule.Map<Tuple<string, SilsAssemblyItem>, SilsAssemblyItem>(AssemblyFromTupleSelector.Shared, MapModule.ToList(state.assemblies));
    int stagedComponents = ListModule.Filter<SilsAssemblyComponentItem>(ComponentCodeFilter.Shared, components).Length;
    int admittedComponents = ListModule.Filter<SilsAssemblyComponentItem>(ComponentPhaseFilterB.Shared, components).Length;
    int consumedComponents = ListModule.Filter<SilsAssemblyComponentItem>(ComponentPhaseFilterC.Shared, components).Length;
    int activeComponents = ListModule.Filter<SilsAssemblyComponentItem>(ActiveLinkedPredicate.Shared, components).Length;
    int awaitingProducts = ListModule.Filter<SilsAssemblyItem>(AssemblyPhaseFilterA.Shared, products).Length;
    int startedProducts = ListModule.Filter<SilsAssemblyItem>(AssemblyPhaseFilterB.Shared, products).Length;
    int finishedProducts = ListModule.Filter<SilsAssemblyItem>(AssemblyPhaseFilterC.Shared, products).Length;
    int activeProducts = ListModule.Filter<SilsAssemblyItem>(ActiveAssemblyPredicate.Shared, products).Length;
    FSharpList<SilsAssemblyItem> productsWithParents = ListModule.Filter<SilsAssemblyItem>(AssemblyPhaseFilterE.Shared, products);
    // TailOrNull is null only for an empty list, so an empty list counts as 0. Otherwise this sums
    // each product's parent component count.
    int consumedParentComponents = productsWithParents.TailOrNull == null ? 0 : (from item in productsWithParents select item.binding.ParentComponents.Length).Sum();
    // The total must equal staged plus admitted, and admitted must equal active plus consumed. For
    // example, 5 = 2 + 3 and 3 = 1 + 2.
    bool conservedComponents = (components.Length == stagedComponents + admittedComponents) && (admittedComponents == activeComponents + consumedComponents);
    bool conservedProducts = (products.Length == awaitingProducts + startedProducts) && (startedProducts == activeProducts + finishedProducts);
    bool consumedMatchesParents = consumedComponents == consumedParentComponents;
    // Groups components by key, sorts the groups by key, and reduces each group to a type-count
    // record. Products get the same treatment on the next line.
    FSharpList<SilsAssemblyTypeCounts> componentTypes = ListModule.Map<Tuple<string, FSharpList<SilsAssemblyComponentItem>>, SilsAssemblyTypeCounts>(TypeCountsBuilder.Shared, ListModule.SortBy<Tuple<string, FSharpList<SilsAssemblyComponentItem>>, string>(ComponentGroupKeySelector.Shared, ListModule.GroupBy<SilsAssemblyComponentItem, string>(ComponentItemKeySelector.Shared, components)));
    FSharpList<SilsAssemblyTypeCounts> productTypes = ListModule.Map<Tuple<string, FSharpList<SilsAssemblyItem>>, SilsAssemblyTypeCounts>(TypeCountsMapperB.TypeCountsDefault, ListModule.SortBy<Tuple<string, FSharpList<SilsAssemblyItem>>, string>(NameSelector2.NameDefault, ListModule.GroupBy<SilsAssemblyItem, string>(ProductItemKeySelector.ProductTypeDefault, products)));
    // Keeps products that pass BothBoundPredicate and orders them by their bound value. Every
    // adjacent pair must then pass ProductPairCheck.
    FSharpList<SilsAssemblyItem> qualifiedSorted = ListModule.SortBy<SilsAssemblyItem, int>(BoundValueSelector.BoundValueDefault, ListModule.Filter<SilsAssemblyItem>(BothBoundPredicate.BothBoundTest, products));
    bool uniqueAtrSequence = ListModule.ForAll<Tuple<SilsAssemblyItem, SilsAssemblyItem>>(ProductPairCheck.SequenceOrderDefault, ListModule.Pairwise<SilsAssemblyItem>(qualifiedSorted));
    bool byType = false;
    // The per-type flags are checked only when both overall conservation identities hold.
    if (conservedComponents && conservedProducts) {
        byType = ListModule.ForAll<SilsAssemblyTypeCounts>(FlagSelector.FlagDefault, Operators.op_Append<SilsAssemblyTypeCounts>(componentTypes, productTypes));
    }
    bool phasesSplit = false;
    // Only the phase splits are rechecked here, not the totals.
    if (admittedComponents == activeComponents + consumedComponents) { phasesSplit = startedProducts == activeProducts + finishedProducts; }
    bool review = false;
    if (byType && phasesSplit) { review = consumedMatchesParents; }
    // review is true only when byType, phasesSplit and consumedMatchesParents are all true, so any
    // summary returned carries those three flags as true.
    demand(review, "Assembly production conservation failed");
    // The product counts are passed twice, once as assembly counts and once as production counts.
    // The last field of each count record is 0.
    return new SilsAssemblySummary(new SilsAssemblyComponentCounts(components.Length, stagedComponents, admittedComponents, activeComponents, consumedComponents, 0), new SilsAssemblyProductCounts(products.Length, awaitingProducts, startedProducts, activeProducts, finishedProducts, 0), new SilsProductionCounts(products.Length, awaitingProducts, startedProducts, activeProducts, finishedProducts, 0), Operators.op_Append<SilsAssemblyTypeCounts>(componentTypes, productTypes), byType, phasesSplit, consumedMatchesParents, uniqueAtrSequence);
}

internal static PlantConveyor LookupConveyor(FSharpList<PlantConveyor> lanes, string id)
{
    FSharpOption<PlantConveyor> found = ListModule.TryFind<PlantConveyor>(new ConveyorIdMatcher2(id), lanes);
    // A missing conveyor throws rather than returning an option.
    if (found == null) { return fail<PlantConveyor>("Unknown conveyor " + id); }
    return found.Value;
}

internal static PlantPhotoeye LookupPhotoeye(PlantConveyor l, string id)
{
    FSharpOption<PlantPhotoeye> found = ListModule.TryFind<PlantPhotoeye>(new PhotoeyeIdMatcher(id), l.Photoeyes);
    if (found == null) { return fail<PlantPhotoeye>("Missing photoeye " + id); }
    return found.Value;
}

/// <summary>
/// Walks forward from cur, taking the first target of the first transfer group that matches, until
/// it reaches the handoff work id. It returns every id visited, including the handoff.
/// ListModule.Head throws if no group matches along the way.
/// </summary>
internal static FSharpSet<string> TraceTransferToHandoff(FSharpList<IrEdgeGroup> transferEdges, SilsAssemblyComponentBinding c, FSharpSet<string> seen, string cur)
{
    while (true) {
        if (string.Equals(cur, c.HandoffWorkId)) { return seen.Add(cur); }
        IrEdgeGroup g = ListModule.Head(ListModule.Filter<IrEdgeGroup>(new ConveyorEdgeMatcher(cur), transferEdges));
        seen = seen.Add(cur);
        cur = g.Targets.Head.Ref;
    }
}

internal static PlantConveyor LookupConveyorById(FSharpList<PlantConveyor> lanes, string id)
{
    FSharpOption<PlantConveyor> found = ListModule.TryFind<PlantConveyor>(new ConveyorIdMatcher(id), lanes);
    if (found == null) { return fail<PlantConveyor>("Unknown conveyor " + id); }
    return found.Value;
}

/// <summary>
/// Follows NextConveyor recursively and returns the conveyor ids from cur to the exit, inclusive.
/// For A→B→exit it returns [A; B; exit]. Every conveyor before the exit must have a NextConveyor.
/// </summary>
internal static FSharpList<string> ConveyorPathToExit(FSharpList<PlantConveyor> lanes, PlantConveyor exitLane, PlantConveyor cur)
{
    if (string.Equals(cur.Id, exitLane.Id)) { return FSharpList<string>.Cons(cur.Id, FSharpList<string>.Empty); }
    return FSharpList<string>.Cons(cur.Id, ConveyorPathToExit(lanes, exitLane, LookupConveyorById(lanes, cur.NextConveyor.Value)));
}

internal static PlantPhotoeye LookupPhotoeyeById(PlantConveyor l, string id)
{
    FSharpOption<PlantPhotoeye> found = ListModule.TryFind<PlantPhotoeye>(new PhotoeyeByIdMatcher(id), l.Photoeyes);
    if (found == null) { return fail<PlantPhotoeye>("Missing photoeye " + id); }
    return found.Value;
}

/// <summary>
/// Depth-first search over every target of every matching transfer group. TerminalWorkId is added
/// to the set but not expanded. Ids already in the set are skipped, so each id is visited at most
/// once.
/// </summary>
internal static FSharpSet<string> CollectReachableWork(FSharpList<IrEdgeGroup> transferEdges, SilsAssemblyProductBinding assembly, FSharpSet<string> seen, string cur)
{
    FSharpSet<string> reached = seen.Add(cur);
    if (string.Equals(cur, assembly.TerminalWorkId)) { return reached; }
    FSharpList<IrEdgeGroup> outgoing = ListModule.Filter<IrEdgeGroup>(new ConveyorEdgeMatcherB(cur), transferEdges);
    foreach (IrEdgeGroup e in outgoing) {
        foreach (EndpointItem target in e.Targets) {
            if (!SetModule.Contains(target.Ref, reached)) {
                reached = CollectReachableWork(transferEdges, assembly, reached, target.Ref);
            }
        }
    }
    return reached;
}

/// <summary>
/// The policy must match Profile, name at least two components, and name at least one assembly.
/// </summary>
internal static TopologyCache buildTopology(SilsAssemblyPolicy policy, ControlProjectIr ir, FSharpList<PlantProgram> plants)
{
    demand(string.Equals(policy.Profile, Profile) && policy.Components.Length >= 2 && policy.Assemblies.TailOrNull != null, "Unsupported assembly production policy");
    FSharpList<IrEdgeGroup> transferEdges = ListModule.Filter<IrEdgeGroup>(EdgeGroupFilter.TransferNonResetTest, ir.Edges);
    // Builds four maps: component bindings, product bindings, product pair keys, and parent
    // bindings flattened across all assemblies. With MapModule.OfList, a later duplicate key
    // replaces an earlier one.
    return new TopologyCache(
        MapModule.OfList(ListModule.Map(new ComponentBindingMapper(plants, transferEdges), policy.Components)),
        MapModule.OfList(ListModule.Map(new ProductBindingMapper(plants, transferEdges), policy.Assemblies)),
        MapModule.OfList(ListModule.Map(ProductPairKeyMapper.Instance, policy.Assemblies)),
        MapModule.OfList(ListModule.Collect(ParentBindingListMapper.Instance, policy.Assemblies)));
}

/// <summary>
/// The photoeye must appear in the snapshot's sensors. Its port's controller channel must hold a
/// PlantBool equal to that reading. ListModule.Find throws if no port matches.
/// </summary>
internal static bool ReadPhotoeyeState(PlantProgram plant, PlantSnapshot snapshot, PlantPhotoeye eye)
{
    bool occupied = MapModule.TryFind(eye.Id, snapshot.Sensors) is FSharpOption<bool> sensorOpt ? sensorOpt.Value : fail<bool>("Missing photoeye " + eye.Id);
    PlantPort port = ListModule.Find<PlantPort>(new PortMatcher(eye), plant.Ports);
    PlantValue physical = PlantValue.NewPlantBool(occupied);
    demand(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(MapModule.TryFind(port.Channel, snapshot.SensorOutputs), FSharpOption<PlantValue>.Some(physical)), "Photoeye and typed controller input disagree");
    return occupied;
}

/// <summary>
/// Reads one bound product's physical state from the snapshot of instanceId. It returns it keyed by
/// bindingId, together with both photoeye readings.
/// </summary>
internal static Tuple<string, SilsAssemblyPhysical> CapturePhysicalProduct(long scan, FSharpMap<string, PlantSnapshot> devices, string bindingId, string instanceId, string physicalProductId, PlantProgram plant, PlantInitialProduct body, PlantPhotoeye eye1, PlantPhotoeye eye2)
{
    PlantSnapshot snapshot = MapModule.TryFind(instanceId, devices) is FSharpOption<PlantSnapshot> snapshotOpt ? snapshotOpt.Value : fail<PlantSnapshot>("Missing Plant snapshot " + instanceId);
    // The snapshot must belong to this instance and plant IR, and sit at this scan. Its time must
    // equal scan times PeriodNs, so scan 10 with a period of 1000000 requires TimeNs 10000000.
    // RunId must be non-blank.
    demand(string.Equals(snapshot.InstanceId, instanceId) && string.Equals(snapshot.PlantIrSha256, plant.IrSha256) && snapshot.StateScan == scan && snapshot.TimeNs == scan * plant.PeriodNs && !string.IsNullOrWhiteSpace(snapshot.RunId), "Foreign physical identity/clock");
    PlantFeatureState features = snapshot.Features is FSharpOption<PlantFeatureState> featuresOpt ? featuresOpt.Value : fail<PlantFeatureState>("Transport feature state required");
    PlantProductState product = MapModule.TryFind(physicalProductId, features.Products) is FSharpOption<PlantProductState> productOpt ? productOpt.Value : fail<PlantProductState>("Missing physical body " + physicalProductId);
    // Length and mass must still equal the initial body's. Position and velocity must be finite,
    // and velocity must not be negative.
    demand(string.Equals(product.Id, physicalProductId) && product.Length == body.Length && product.Mass == body.Mass && double.IsFinite(product.Position) && double.IsFinite(product.Velocity) && product.Velocity >= 0.0, "Physical product identity/state changed");
    return new Tuple<string, SilsAssemblyPhysical>(bindingId, new SilsAssemblyPhysical(snapshot.RunId, instanceId, physicalProductId, product.ConveyorId, product.Position, product.Velocity, product.Length, product.Mass, ReadPhotoeyeState(plant, snapshot, eye1), ReadPhotoeyeState(plant, snapshot, eye2)));
}
}
}
