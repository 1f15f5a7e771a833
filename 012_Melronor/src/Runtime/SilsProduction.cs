/*
 * Tracks physical production bodies through a bounded admission-and-exit cycle. It checks them
 * against plant snapshots and plans logical admissions and retirements against a kernel scan
 * state. The policy's bindings are validated into per-binding definitions, and from those a
 * physical image of each body is read from device snapshots. observe compares the previous and
 * current images to move items from staged to pending admission and to record exit-eye and release
 * times, collecting events as it goes. prepare must follow observe for the same scan, and from the
 * observed state and kernel it builds a plan of at most one admission plus any retirements. Any
 * broken rule throws through demand/fail with a SILS_EPRODUCTION-prefixed message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;

using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime
{
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class SilsProduction
    {

        /// <summary>
        /// Policy profile that definitions insists on by ordinal string equality; any other profile
        /// string is rejected before any binding is looked at.
        /// </summary>
        public const string Profile = "BOUNDED_PHYSICAL_ADMISSION_EXIT_1";

        /// <summary>
        /// Advances production state by exactly one scan boundary, or replays the last one.
        /// Repeating the same scan with the same physical image returns the state and its pending
        /// events unchanged, so a retry is harmless. A new scan must directly follow the last
        /// committed scan.
        /// </summary>
        public static SilsProductionObservation observe(SilsProductionPolicy policy, FSharpList<PlantProgram> plants, long scan, FSharpMap<string, PlantSnapshot> previousDevices, FSharpMap<string, PlantSnapshot> devices, SilsProductionState state)
        {
            // Building the image re-runs all policy validation through definitions and checks
            // every snapshot's identity and clock for this scan before any state is compared.
            FSharpMap<string, SilsProductionPhysical> imgsNow = images(policy, plants, scan, devices);
            // Duplicate-boundary path: a second observe at the same scan is only accepted if the
            // device images are structurally equal to what was recorded.
            if (scan == state.lastObservedScan)
            {
                demand(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpMap<string, SilsProductionPhysical>>(imgsNow, state.lastPhysical), "Conflicting duplicate production observation");
                return new SilsProductionObservation(state, state.pendingEvents);
            }
            // Example: with lastCommittedScan 4 and lastObservedScan 4, only scan 5 passes. Scan 6
            // skips a boundary and scan 4 would have hit the duplicate path above.
            demand(scan == state.lastCommittedScan + 1L  &&  scan > state.lastObservedScan, "Production boundary was skipped or moved backwards");
            SilsProductionPolicy policy2 = policy;
            FSharpList<PlantProgram> plants2 = plants;
            // The previous image is rebuilt at scan-1, clamped to 0 so the first boundary does not
            // ask for a negative scan. It must equal the image recorded at the last observation,
            // which ties previousDevices to what was actually observed.
            FSharpMap<string, SilsProductionPhysical> imgsOld = images(policy2, plants2, scan - 1L > 0L ? scan - 1L : 0L, previousDevices);
            demand(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpMap<string, SilsProductionPhysical>>(imgsOld, state.lastPhysical), "Previous physical state does not match the committed observation");
            FSharpMap<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>> defs = definitions(policy, plants);
            // Shared, mutable event sink filled by ProductionItemUpdater as it visits each item,
            // so events come out in map key (binding id) order.
            List<SilsProductionEvent> events = new List<SilsProductionEvent>();
            // Every tracked item is updated against its own before/after physical pair; an item
            // whose id has no definition or image makes the map lookups throw.
            FSharpMap<string, SilsProductionItem> next = MapModule.Map<string, SilsProductionItem, SilsProductionItem>(new ProductionItemUpdater(scan, imgsNow, imgsOld, defs, events), state.items);
            var evs = SeqModule.ToList<SilsProductionEvent>(events);
            // The new state records scan as the observed boundary but carries lastCommittedScan
            // over unchanged, which is what prepare later checks for. The new image becomes
            // lastPhysical and the events become the pending events for a replay.
            SilsProductionState st2 = new SilsProductionState(next, state.workExecOwners, scan, state.lastCommittedScan, imgsNow, evs);
            // counts throws when the conservation rule fails, so the new state is checked before
            // it is returned.
            SilsProductionCounts c = counts(st2);
            return new SilsProductionObservation(st2, evs);
        }

        /// <summary>
        /// Maps a phase to its display name by union tag. Tags 1 to 4 have explicit names and any
        /// other tag falls to the default, which yields "Staged".
        /// </summary>
        public static string phaseText(SilsProductionPhase _arg1)
        {
            switch (_arg1.Tag)
            {
                case 1:
                {
                    return "PendingLogicalAdmission";
                }
                case 2:
                {
                    return "InProcess";
                }
                case 3:
                {
                    return "ExitQualified";
                }
                case 4:
                {
                    return "Exited";
                }
                default:
                {
                    return "Staged";
                }
            }
        }

        /// <summary>
        /// Counts items by phase and enforces conservation. Every item is either staged or
        /// physically entered (admittedAtScanTime set), and every entered item is either still
        /// active or exited. Example: items staged, entered-active and entered-exited give total 3,
        /// staged 1, entered 2, active 1, exited 1, and 1+2 = 3 and 2 = 1+1 holds. The final field
        /// is always passed as 0 here.
        /// </summary>
        public static SilsProductionCounts counts(SilsProductionState state)
        {
            FSharpList<SilsProductionItem> all = ListModule.Map<Tuple<string, SilsProductionItem>, SilsProductionItem>(ProductionItemSelector.Singleton, MapModule.ToList<string, SilsProductionItem>(state.items));
            int staged = ListModule.Filter<SilsProductionItem>(StagedPhaseFilter.Singleton, all).Length;
            int entered = ListModule.Filter<SilsProductionItem>(PhysicallyEnteredFilter.Singleton, all).Length;
            int exited = ListModule.Filter<SilsProductionItem>(ExitedPhaseFilter.Singleton, all).Length;
            int active = ListModule.Filter<SilsProductionItem>(EnteredNotExitedFilter.Singleton, all).Length;
            demand((staged + entered == all.Length) && entered == active + exited, "Production conservation failed");
            return new SilsProductionCounts(all.Length, staged, entered, active, exited, 0);
        }

        /// <summary>
        /// Always throws; the generic return type only lets a call stand where an expression of any
        /// type is expected, such as the else branch of a conditional.
        /// </summary>
        internal static T fail<T>(string text)
        {
            string message = "SILS_EPRODUCTION: " + text;
            throw new InvalidOperationException(message);
        }

        internal static void demand(bool condition, string text)
        {
            // The Unit type argument is used only because fail needs some type argument; the value
            // is never returned.
            if (!condition) { fail<Unit>(text); }
        }

        /// <summary>
        /// Detects duplicates by comparing list length with the size of the set built from it.
        /// Example: [a; b; a] has length 3 but set size 2, so it throws "Duplicate " followed by
        /// the label.
        /// </summary>
        internal static void unique<T>(string label, FSharpList<T> values)
        {
            demand(values.Length == SetModule.Count<T>(SetModule.OfList<T>(values)), "Duplicate " + label);
        }

        /// <summary>
        /// Finds a conveyor by exact id and throws "Unknown conveyor" when absent. A null option is
        /// F#'s None.
        /// </summary>
        internal static PlantConveyor FindConveyor(FSharpList<PlantConveyor> conveyors, string id)
        {
            FSharpOption<PlantConveyor> opt = ListModule.TryFind<PlantConveyor>(new ConveyorIdMatcher(id), conveyors);
            if (opt == null)
            {
                return fail<PlantConveyor>("Unknown conveyor " + id);
            }

            return opt.Value;
        }

        /// <summary>
        /// Same lookup pattern as FindConveyor, restricted to the photoeyes declared on the given
        /// conveyor.
        /// </summary>
        internal static PlantPhotoeye FindPhotoeye(PlantConveyor c, string id)
        {
            FSharpOption<PlantPhotoeye> opt = ListModule.TryFind<PlantPhotoeye>(new PhotoeyeIdMatcher(id), c.Photoeyes);
            if (opt == null)
            {
                return fail<PlantPhotoeye>("Unknown physical photoeye " + id);
            }

            return opt.Value;
        }

        /// <summary>
        /// Validates the whole policy against the plant programs and returns, per binding id, a
        /// tuple of binding, plant, staging conveyor, process conveyor, declared product, entry eye
        /// and exit eye. Callers index this tuple by position (Item3 is the staging conveyor, Item6
        /// and Item7 the eyes), so its order must not change.
        /// </summary>
        internal static FSharpMap<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>> definitions(SilsProductionPolicy policy, FSharpList<PlantProgram> plants)
        {
            // A non-null tail means the binding list is non-empty, so the accepted range is 1 to
            // 128 bindings.
            demand(string.Equals(policy.Profile, Profile)  &&  ((policy.Bindings.TailOrNull != null)  &&  policy.Bindings.Length <= 128), "Unsupported/bounded production policy required");
            unique<string>("binding ID", ListModule.Map<SilsProductionBinding, string>(BindingIdSelector.Singleton, policy.Bindings));
            unique<int>("root", ListModule.Map<SilsProductionBinding, int>(BindingRootSelector.Singleton, policy.Bindings));
            // One binding per physical body: the (instance, product) pair may appear only once.
            unique<Tuple<string, string>>("physical body", ListModule.Map<SilsProductionBinding, Tuple<string, string>>(InstancePhysicalKeySelector.Singleton, policy.Bindings));
            demand(ListModule.ForAll<SilsProductionBinding>(PositiveRootPredicate.Singleton, policy.Bindings), "Positive explicit roots required");
            // Every binding must name the same (entry work, terminal work) pair, so all bodies
            // share one logical path.
            demand(ListModule.Distinct<Tuple<string, string>>(ListModule.Map<SilsProductionBinding, Tuple<string, string>>(WorkPairSelector.Singleton, policy.Bindings)).Length == 1, "Initial production supports one logical path");
            // Each binding is resolved and checked by BindingDefinitionBuilder; binding ids are
            // already proven unique, so no map entry is overwritten.
            var defs = MapModule.OfList<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>>(ListModule.Map<SilsProductionBinding, Tuple<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>>>(new BindingDefinitionBuilder(plants), policy.Bindings));
            // Groups bindings by (instance, staging conveyor) so each staging pool can be checked
            // as a whole.
            FSharpList<Tuple<Tuple<string, string>, FSharpList<SilsProductionBinding>>> byArea = ListModule.GroupBy<SilsProductionBinding, Tuple<string, string>>(StagingPoolKeySelector.Singleton, policy.Bindings);
            FSharpList<Tuple<Tuple<string, string>, FSharpList<SilsProductionBinding>>> pending = byArea.TailOrNull;
            // Walks every group. pending is the tail of the current cell; the last group is still
            // visited because the tail of a one-element list is the empty list, not null, and only
            // the empty list's tail is null.
            while (pending != null)
            {
                Tuple<Tuple<string, string>, FSharpList<SilsProductionBinding>> block = byArea.HeadOrDefault;
                string instance = block.Item1.Item2;
                string staging = block.Item1.Item1;
                FSharpList<SilsProductionBinding> bs = block.Item2;
                // Any binding of the group gives the same staging conveyor, so the head's
                // definition supplies the pool's declared products.
                Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye> z = defs[bs.Head.Id];
                FSharpList<string> ids = ListModule.Map<PlantInitialProduct, string>(InitialProductIdSelector.Singleton, z.Item3.Products);
                FSharpSet<string> physical = SetModule.OfList<string>(ids);
                ids = ListModule.Map<SilsProductionBinding, string>(PhysicalProductIdSelector.Singleton, bs);
                // Set equality both ways: every declared product in the pool must be bound, and no
                // binding may name a product outside it.
                demand(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpSet<string>>(physical, SetModule.OfList<string>(ids)), "The staging pool must be fully bound: " + staging + "/" + instance);
                byArea = pending;
                pending = byArea.TailOrNull;
            }

            return defs;
        }

        /// <summary>
        /// Reads a photoeye's raw sensor bit and requires that the controller input wired to the
        /// eye's output port carries exactly the same boolean. A missing or differently typed
        /// channel value fails the demand.
        /// </summary>
        internal static bool ReadPhotoeyeState(PlantProgram plant, PlantSnapshot snapshot, PlantPhotoeye eye)
        {
            bool sensor;
            FSharpOption<bool> opt = MapModule.TryFind<string, bool>(eye.Id, snapshot.Sensors);
            if (opt == null)
            {
                sensor = fail<bool>("Missing physical photoeye");
            }
            else
            {
                sensor = opt.Value;
            }
            bool value = sensor;
            // ListModule.Find throws when no port id matches the eye's output port, so an unwired
            // eye fails here instead of reading a default.
            PlantPort port = ListModule.Find<PlantPort>(new PhotoeyeOutputPortMatcher(eye), plant.Ports);
            FSharpOption<PlantValue> observed = MapModule.TryFind<string, PlantValue>(port.Channel, snapshot.SensorOutputs);
            demand(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<PlantValue>>(observed, FSharpOption<PlantValue>.Some(PlantValue.NewPlantBool(value))), "Photoeye and typed controller input disagree");
            return value;
        }

        /// <summary>
        /// Builds the physical image of every bound body for one scan. Because it calls
        /// definitions, the policy is re-validated on every call.
        /// </summary>
        internal static FSharpMap<string, SilsProductionPhysical> images(SilsProductionPolicy policy, FSharpList<PlantProgram> plants, long scan, FSharpMap<string, PlantSnapshot> devices)
        {
            return MapModule.Map<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>, SilsProductionPhysical>(new PhysicalImageBuilder(scan, devices), definitions(policy, plants));
        }

        /// <summary>
        /// Looks up a Work's runtime state by exact id in the kernel and throws when it is absent.
        /// </summary>
        internal static WorkRuntimeState FindWorkRuntime(ScanState kernel, string id)
        {
            FSharpOption<WorkRuntimeState> opt = MapModule.TryFind<string, WorkRuntimeState>(id, kernel.works);
            if (opt == null)
            {
                return fail<WorkRuntimeState>("Unknown exact Work " + id);
            }

            return opt.Value;
        }

        /// <summary>
        /// Builds the plan for the boundary that observe has just recorded and that is not yet
        /// committed. Retirements are computed first, admissions only when nothing is active, and a
        /// final check rejects any Work holding a root not bound by the policy.
        /// </summary>
        public static SilsProductionB0Plan prepare(SilsProductionPolicy policy, long scan, ScanState kernel, bool allowAdmission, SilsProductionState state)
        {
            // Example: after observe at scan 5 from committed scan 4, prepare must also be called
            // with scan 5; calling it before observe, or twice across a commit, fails.
            demand(state.lastObservedScan == scan  &&  state.lastCommittedScan == scan - 1L, "Prepare requires the next observed production boundary");
            FSharpList<SilsProductionRetirement> retirements = ListModule.Choose<Tuple<string, SilsProductionItem>, SilsProductionRetirement>(new RetirementBuilder(scan, kernel), MapModule.ToList<string, SilsProductionItem>(state.items));
            FSharpSet<string> removed = SetModule.OfList<string>(ListModule.Map<SilsProductionRetirement, string>(RetirementIdSelector.Singleton, retirements));
            // busy is true when any item not being retired this scan is InProcess or
            // ExitQualified.
            bool busy = MapModule.Exists<string, SilsProductionItem>(new ActiveItemPredicate(removed), state.items);
            // Admission is considered only when the caller allows it, nothing is busy and no
            // retirement is planned this boundary. Candidates are ordered by entry scan and then
            // binding id, so the earliest physical entry wins and ties break deterministically.
            FSharpList<SilsProductionItem> pending = allowAdmission  &&  (!busy  &&  retirements.TailOrNull == null) ? ListModule.SortBy<SilsProductionItem, Tuple<long, string>>(AdmissionSortKeySelector.Singleton, ListModule.Filter<SilsProductionItem>(new AdmissionEligibilityFilter(kernel, state), ListModule.Map<Tuple<string, SilsProductionItem>, SilsProductionItem>(TrackedItemSelector.Singleton, MapModule.ToList<string, SilsProductionItem>(state.items)))) : FSharpList<SilsProductionItem>.Empty;
            // Truncate to one means at most one admission per boundary.
            FSharpList<SilsProductionAdmission> admissions = ListModule.Map<SilsProductionItem, SilsProductionAdmission>(new AdmissionBuilder(kernel), ListModule.Truncate<SilsProductionItem>(1, pending));
            FSharpSet<int> roots = SetModule.OfList<int>(ListModule.Map<SilsProductionBinding, int>(BindingRootIdSelector.Singleton, policy.Bindings));
            // A root of 0 counts as no root; any other root on any Work must be one of the
            // policy's bound roots.
            demand(MapModule.ForAll<string, WorkRuntimeState>(new BoundRootPredicate(roots), kernel.works), "Foreign logical root in bounded production");
            // The third field is the set of entry Work ids being admitted, empty when no admission
            // is planned.
            return new SilsProductionB0Plan(admissions, retirements, SetModule.OfList<string>(ListModule.Map<SilsProductionAdmission, string>(AdmissionIdSelector.Singleton, admissions)));
        }

        /// <summary>
        /// True only when at least one owner entry holds this root and every such (work, exec) key
        /// is recorded as closed. A key missing from callsClosed counts as not closed, and no
        /// owners at all yields false.
        /// </summary>
        internal static bool AllRootOwnersClosed(FSharpMap<Tuple<string, int>, bool> callsClosed, FSharpRef<FSharpMap<Tuple<string, int>, int>> owners, int root)
        {
            FSharpList<Tuple<string, int>> os = ListModule.Choose<Tuple<Tuple<string, int>, int>, Tuple<string, int>>(new OwnerRootMatcher(root), MapModule.ToList<Tuple<string, int>, int>(owners.contents));
            return os.TailOrNull != null ? ListModule.ForAll<Tuple<string, int>>(new ClosedCallPredicate(callsClosed), os) : false;
        }

        /// <summary>
        /// Lists (work id, execution id) for every Work in the image whose token root equals root.
        /// </summary>
        internal static FSharpList<Tuple<string, int>> CollectRootOwners(int root, ScanState image)
        {
            return ListModule.Choose<Tuple<string, WorkRuntimeState>, Tuple<string, int>>(new RootOwnerLookup(root), MapModule.ToList<string, WorkRuntimeState>(image.works));
        }

        /// <summary>
        /// Projects a map entry to its item so the counts filters can run over a plain list.
        /// </summary>
        internal sealed class ProductionItemSelector : FSharpFunc<Tuple<string, SilsProductionItem>, SilsProductionItem>
        {
            internal static readonly ProductionItemSelector Singleton = new ProductionItemSelector();

            public override SilsProductionItem Invoke(Tuple<string, SilsProductionItem> entry)
            {
                return entry.Item2;
            }
        }

        internal sealed class StagedPhaseFilter : FSharpFunc<SilsProductionItem, bool>
        {
            internal static readonly StagedPhaseFilter Singleton = new StagedPhaseFilter();

            public override bool Invoke(SilsProductionItem p)
            {
                return p.productionPhase.Equals(SilsProductionPhase.ProductionStaged, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// "Entered" is judged by admittedAtScanTime being set, not by phase, so it still counts
        /// items that later reach any later phase.
        /// </summary>
        internal sealed class PhysicallyEnteredFilter : FSharpFunc<SilsProductionItem, bool>
        {
            internal static readonly PhysicallyEnteredFilter Singleton = new PhysicallyEnteredFilter();

            public override bool Invoke(SilsProductionItem p)
            {
                return p.admittedAtScanTime != null;
            }
        }

        internal sealed class ExitedPhaseFilter : FSharpFunc<SilsProductionItem, bool>
        {
            internal static readonly ExitedPhaseFilter Singleton = new ExitedPhaseFilter();

            public override bool Invoke(SilsProductionItem p)
            {
                return p.productionPhase.Equals(SilsProductionPhase.ProductionExited, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Active means entered but not yet Exited; with the other filters this gives the
        /// conservation split entered = active + exited.
        /// </summary>
        internal sealed class EnteredNotExitedFilter : FSharpFunc<SilsProductionItem, bool>
        {
            internal static readonly EnteredNotExitedFilter Singleton = new EnteredNotExitedFilter();

            public override bool Invoke(SilsProductionItem p)
            {
                if (p.admittedAtScanTime != null)
                {
                    return !p.productionPhase.Equals(SilsProductionPhase.ProductionExited, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        internal sealed class BindingIdSelector : FSharpFunc<SilsProductionBinding, string>
        {
            internal static readonly BindingIdSelector Singleton = new BindingIdSelector();

            public override string Invoke(SilsProductionBinding b)
            {
                return b.Id;
            }
        }

        internal sealed class BindingRootSelector : FSharpFunc<SilsProductionBinding, int>
        {
            internal static readonly BindingRootSelector Singleton = new BindingRootSelector();

            public override int Invoke(SilsProductionBinding b)
            {
                return b.RootId;
            }
        }

        /// <summary>
        /// Key for the one-binding-per-physical-body uniqueness check.
        /// </summary>
        internal sealed class InstancePhysicalKeySelector : FSharpFunc<SilsProductionBinding, Tuple<string, string>>
        {
            internal static readonly InstancePhysicalKeySelector Singleton = new InstancePhysicalKeySelector();

            public override Tuple<string, string> Invoke(SilsProductionBinding b)
            {
                return new Tuple<string, string>(b.InstanceId, b.PhysicalProductId);
            }
        }

        internal sealed class PositiveRootPredicate : FSharpFunc<SilsProductionBinding, bool>
        {
            internal static readonly PositiveRootPredicate Singleton = new PositiveRootPredicate();

            public override bool Invoke(SilsProductionBinding b)
            {
                return b.RootId > 0;
            }
        }

        /// <summary>
        /// Key used to prove every binding shares one logical entry/terminal path.
        /// </summary>
        internal sealed class WorkPairSelector : FSharpFunc<SilsProductionBinding, Tuple<string, string>>
        {
            internal static readonly WorkPairSelector Singleton = new WorkPairSelector();

            public override Tuple<string, string> Invoke(SilsProductionBinding b)
            {
                return new Tuple<string, string>(b.EntryWorkId, b.TerminalWorkId);
            }
        }

        /// <summary>
        /// Matches a plant program by ordinal equality of its instance id with the binding's.
        /// </summary>
        internal sealed class PlantInstanceMatcher : FSharpFunc<PlantProgram, bool>
        {
            public SilsProductionBinding Binding;

            internal PlantInstanceMatcher(SilsProductionBinding binding)
            {
                Binding = binding;
            }

            public override bool Invoke(PlantProgram p)
            {
                return string.Equals(p.InstanceId, Binding.InstanceId);
            }
        }

        internal sealed class ConveyorIdMatcher : FSharpFunc<PlantConveyor, bool>
        {
            public string id;

            internal ConveyorIdMatcher(string id)
            {
                this.id = id;
            }

            public override bool Invoke(PlantConveyor c)
            {
                return string.Equals(c.Id, id);
            }
        }

        internal sealed class BindingProductMatcher : FSharpFunc<PlantInitialProduct, bool>
        {
            public SilsProductionBinding Binding;

            internal BindingProductMatcher(SilsProductionBinding binding)
            {
                Binding = binding;
            }

            public override bool Invoke(PlantInitialProduct p)
            {
                return string.Equals(p.Id, Binding.PhysicalProductId);
            }
        }

        internal sealed class PhotoeyeIdMatcher : FSharpFunc<PlantPhotoeye, bool>
        {
            public string id;

            internal PhotoeyeIdMatcher(string id)
            {
                this.id = id;
            }

            public override bool Invoke(PlantPhotoeye p)
            {
                return string.Equals(p.Id, id);
            }
        }

        /// <summary>
        /// Resolves one binding against the plant programs and checks the conveyor layout and
        /// sensor geometry. It returns the binding id paired with the definition tuple.
        /// </summary>
        internal sealed class BindingDefinitionBuilder : FSharpFunc<SilsProductionBinding, Tuple<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>>>
        {
            public FSharpList<PlantProgram> plants;

            internal BindingDefinitionBuilder(FSharpList<PlantProgram> plants)
            {
                this.plants = plants;
            }

            public override Tuple<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>> Invoke(SilsProductionBinding b)
            {
                FSharpOption<PlantProgram> foundPlant = ListModule.TryFind<PlantProgram>(new PlantInstanceMatcher(b), plants);
                PlantProgram plant = foundPlant != null ? foundPlant.Value : fail<PlantProgram>("Unknown Plant instance");
                FSharpOption<Melronor.Ir.PlantFeatures> features = plant.Features;
                // A plant without features is treated as having no conveyors, so every conveyor
                // lookup below then fails with "Unknown conveyor".
                FSharpOption<FSharpList<PlantConveyor>> declared = features != null ? FSharpOption<FSharpList<PlantConveyor>>.Some(features.Value.Conveyors) : null;
                FSharpList<PlantConveyor> conveyors = declared != null ? declared.Value : FSharpList<PlantConveyor>.Empty;
                PlantConveyor staging = FindConveyor(conveyors, b.StagingConveyorId);
                PlantConveyor entry = FindConveyor(conveyors, b.EntryConveyorId);
                PlantConveyor exit = FindConveyor(conveyors, b.ExitConveyorId);
                // Required layout: staging differs from entry, staging feeds directly into entry,
                // the entry conveyor is also the exit conveyor, and that conveyor feeds nothing,
                // so a body leaving it is released from the plant.
                bool lane = !string.Equals(staging.Id, entry.Id)
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(staging.NextConveyor, FSharpOption<string>.Some(entry.Id))
                    && string.Equals(entry.Id, exit.Id)
                    && exit.NextConveyor == null;
                demand(lane, "Expected staging -> one process lane -> physical release");
                FSharpOption<PlantInitialProduct> foundProduct = ListModule.TryFind<PlantInitialProduct>(new BindingProductMatcher(b), staging.Products);
                PlantInitialProduct product = foundProduct != null ? foundProduct.Value : fail<PlantInitialProduct>("Body is not declared in staging");
                PlantPhotoeye entryEye = FindPhotoeye(entry, b.EntrySensorId);
                PlantPhotoeye exitEye = FindPhotoeye(exit, b.ExitSensorId);
                // Example: with product length 2.0 the entry eye must sit strictly between 0 and
                // 2.0 on the process conveyor, and the exit eye must sit exactly at the process
                // conveyor's length. Exact equality on doubles means the configured values must
                // match precisely.
                demand(entryEye.Position > 0d && entryEye.Position < product.Length && exitEye.Position == exit.Length, "Entry eye must overlap a fully transferred body; exit eye must be at the process end");
                return new Tuple<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>>(b.Id, new Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>(b, plant, staging, entry, product, entryEye, exitEye));
            }
        }

        /// <summary>
        /// Groups bindings by instance and staging conveyor, matching how staging pools are
        /// declared per plant.
        /// </summary>
        internal sealed class StagingPoolKeySelector : FSharpFunc<SilsProductionBinding, Tuple<string, string>>
        {
            internal static readonly StagingPoolKeySelector Singleton = new StagingPoolKeySelector();

            public override Tuple<string, string> Invoke(SilsProductionBinding b)
            {
                return new Tuple<string, string>(b.InstanceId, b.StagingConveyorId);
            }
        }

        internal sealed class InitialProductIdSelector : FSharpFunc<PlantInitialProduct, string>
        {
            internal static readonly InitialProductIdSelector Singleton = new InitialProductIdSelector();

            public override string Invoke(PlantInitialProduct p)
            {
                return p.Id;
            }
        }

        internal sealed class PhysicalProductIdSelector : FSharpFunc<SilsProductionBinding, string>
        {
            internal static readonly PhysicalProductIdSelector Singleton = new PhysicalProductIdSelector();

            public override string Invoke(SilsProductionBinding b)
            {
                return b.PhysicalProductId;
            }
        }

        /// <summary>
        /// Matches the plant port whose id is the eye's declared output port.
        /// </summary>
        internal sealed class PhotoeyeOutputPortMatcher : FSharpFunc<PlantPort, bool>
        {
            public PlantPhotoeye eye;

            internal PhotoeyeOutputPortMatcher(PlantPhotoeye eye)
            {
                this.eye = eye;
            }

            public override bool Invoke(PlantPort p)
            {
                return string.Equals(p.Id, eye.OutputPort);
            }
        }

        /// <summary>
        /// Converts one binding's definition plus the device snapshots into the body's physical
        /// image for the given scan, checking identity, clock and product invariants first.
        /// </summary>
        internal sealed class PhysicalImageBuilder : OptimizedClosures.FSharpFunc<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>, SilsProductionPhysical>
        {
            public long scan;
            public FSharpMap<string, PlantSnapshot> devices;

            internal PhysicalImageBuilder(long scan, FSharpMap<string, PlantSnapshot> devices)
            {
                this.scan = scan;
                this.devices = devices;
            }

            public override SilsProductionPhysical Invoke(string key, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye> definition)
            {
                SilsProductionBinding binding = definition.Item1;
                PlantProgram plant = definition.Item2;
                PlantInitialProduct product = definition.Item5;
                PlantPhotoeye entryEye = definition.Item6;
                PlantPhotoeye exitEye = definition.Item7;
                FSharpOption<PlantSnapshot> foundSnapshot = MapModule.TryFind<string, PlantSnapshot>(binding.InstanceId, devices);
                PlantSnapshot snapshot = foundSnapshot != null ? foundSnapshot.Value : fail<PlantSnapshot>("Missing physical instance");
                // Snapshot must belong to the same instance and plant IR hash, be taken at this
                // scan, and have a time equal to scan times the plant period. Example: scan 5 with
                // period 1000000 ns requires TimeNs 5000000. A blank run id is rejected.
                demand(string.Equals(snapshot.InstanceId, binding.InstanceId)
                    && string.Equals(snapshot.PlantIrSha256, plant.IrSha256)
                    && snapshot.StateScan == scan
                    && snapshot.TimeNs == scan * plant.PeriodNs
                    && !string.IsNullOrWhiteSpace(snapshot.RunId), "Foreign physical identity/clock");
                FSharpOption<PlantFeatureState> foundFeatures = snapshot.Features;
                PlantFeatureState features = foundFeatures != null ? foundFeatures.Value : fail<PlantFeatureState>("Transport state required");
                FSharpOption<PlantProductState> foundProduct = MapModule.TryFind<string, PlantProductState>(binding.PhysicalProductId, features.Products);
                PlantProductState state = foundProduct != null ? foundProduct.Value : fail<PlantProductState>("Missing physical product");
                // Length and mass must still equal the declared product, position and velocity
                // must be finite, and velocity may not be negative.
                demand(string.Equals(state.Id, binding.PhysicalProductId)
                    && state.Length == product.Length
                    && state.Mass == product.Mass
                    && double.IsFinite(state.Position)
                    && double.IsFinite(state.Velocity)
                    && state.Velocity >= 0d, "Physical product identity/state changed");
                // The image keeps the product's conveyor id as given; a null conveyor id is what
                // the updater later treats as released. Both eyes are read through
                // ReadPhotoeyeState, so an eye whose controller input disagrees with its sensor
                // throws here.
                return new SilsProductionPhysical(snapshot.RunId, state.ConveyorId, state.Position, state.Velocity, state.Length, state.Mass, ReadPhotoeyeState(plant, snapshot, entryEye), ReadPhotoeyeState(plant, snapshot, exitEye));
            }
        }

        /// <summary>
        /// Creates a binding's initial entry: phase Staged and every time, epoch and execution
        /// field empty.
        /// </summary>
        internal sealed class StagedItemFactory : FSharpFunc<SilsProductionBinding, Tuple<string, SilsProductionItem>>
        {
            internal static readonly StagedItemFactory Singleton = new StagedItemFactory();

            public override Tuple<string, SilsProductionItem> Invoke(SilsProductionBinding b)
            {
                return new Tuple<string, SilsProductionItem>(b.Id, new SilsProductionItem(b, SilsProductionPhase.ProductionStaged, null, null, null, null, null, null, null, null));
            }
        }

        /// <summary>
        /// Per-item transition step for observe. It compares the body's physical image before and
        /// after the boundary and appends any production events to the shared list.
        /// </summary>
        internal sealed class ProductionItemUpdater : OptimizedClosures.FSharpFunc<string, SilsProductionItem, SilsProductionItem>
        {
            public long scan;
            public FSharpMap<string, SilsProductionPhysical> current;
            public FSharpMap<string, SilsProductionPhysical> previous;
            public FSharpMap<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>> defs;
            public List<SilsProductionEvent> events;

            internal ProductionItemUpdater(long scan, FSharpMap<string, SilsProductionPhysical> current, FSharpMap<string, SilsProductionPhysical> previous, FSharpMap<string, Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye>> defs, List<SilsProductionEvent> events)
            {
                this.scan = scan;
                this.current = current;
                this.previous = previous;
                this.defs = defs;
                this.events = events;
            }

            public override SilsProductionItem Invoke(string id, SilsProductionItem item)
            {
                Tuple<SilsProductionBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye> definition = defs[id];
                PlantPhotoeye exitEye = definition.Item7;
                PlantPhotoeye entryEye = definition.Item6;
                SilsProductionBinding binding = definition.Item1;
                SilsProductionPhysical before = previous[id];
                SilsProductionPhysical now = current[id];
                // The run id must stay the same across boundaries for each body.
                demand(string.Equals(before.runId, now.runId), "A production run cannot change identity");
                // Once a body has no conveyor (released), it must stay without one; reappearing on
                // any conveyor throws.
                demand(before.conveyorId != null || now.conveyorId == null, "A released body cannot respawn");
                SilsProductionItem result = item;
                SilsProductionItem m;
                // A staged body that is no longer on its staging conveyor must have entered in a
                // way the entry sensor witnessed.
                if (item.productionPhase.Equals(SilsProductionPhase.ProductionStaged, LanguagePrimitives.GenericEqualityComparer)
                    && !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(now.conveyorId, FSharpOption<string>.Some(binding.StagingConveyorId)))
                {
                    // The witness needs all four: the body was on staging last scan, it is on the
                    // entry conveyor now, the entry eye reads true, and CoversPosition holds for
                    // the body at the eye's position. Jumping straight from staging to released,
                    // or passing the eye unseen, throws.
                    bool witnessed = LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(before.conveyorId, FSharpOption<string>.Some(binding.StagingConveyorId))
                        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(now.conveyorId, FSharpOption<string>.Some(binding.EntryConveyorId))
                        && now.entryEyeRaw
                        && CoversPosition(now, entryEye.Position);
                    demand(witnessed, "Physical entry lacks a body-specific boundary sensor witness");
                    m = result;
                    // Entry moves the item to PendingLogicalAdmission and stamps
                    // admittedAtScanTime with this scan; all other fields carry over.
                    result = new SilsProductionItem(m.productionBinding, SilsProductionPhase.ProductionPendingLogicalAdmission, FSharpOption<long>.Some(scan), m.startedAtScanTime, m.entryExecutionId, m.exitEyeSeenTime, m.releasedTime, m.qualifiedTime, m.terminalExecutionId, m.exitedTime);
                    events.Add(new SilsProductionEvent("PRODUCTION_PHYSICAL_ENTRY", binding.Id, binding.RootId, scan, null, null, binding.InstanceId + "/" + binding.PhysicalProductId));
                }
                // From physical entry on, the body may only be on the entry/process conveyor or
                // released.
                if (result.admittedAtScanTime != null)
                {
                    demand(now.conveyorId == null || LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(now.conveyorId, FSharpOption<string>.Some(binding.EntryConveyorId)), "Product left the declared one-way production path");
                    // The exit-eye time is stamped only once, the first scan the body is on the
                    // exit conveyor with the exit eye on and covering its position.
                    if (result.exitEyeSeenTime == null
                        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(now.conveyorId, FSharpOption<string>.Some(binding.ExitConveyorId))
                        && now.exitEyeRaw
                        && CoversPosition(now, exitEye.Position))
                    {
                        m = result;
                        result = new SilsProductionItem(m.productionBinding, m.productionPhase, m.admittedAtScanTime, m.startedAtScanTime, m.entryExecutionId, FSharpOption<long>.Some(scan), m.releasedTime, m.qualifiedTime, m.terminalExecutionId, m.exitedTime);
                    }
                    // Release is stamped and reported once, on the first scan the body has no
                    // conveyor.
                    if (result.releasedTime == null && now.conveyorId == null)
                    {
                        m = result;
                        result = new SilsProductionItem(m.productionBinding, m.productionPhase, m.admittedAtScanTime, m.startedAtScanTime, m.entryExecutionId, m.exitEyeSeenTime, FSharpOption<long>.Some(scan), m.qualifiedTime, m.terminalExecutionId, m.exitedTime);
                        events.Add(new SilsProductionEvent("PRODUCTION_PHYSICAL_RELEASE", binding.Id, binding.RootId, scan, null, null, binding.ExitConveyorId));
                        // A body released while still waiting for logical admission gets an extra
                        // event recording that the release is not a qualified exit.
                        if (result.productionPhase.Equals(SilsProductionPhase.ProductionPendingLogicalAdmission, LanguagePrimitives.GenericEqualityComparer))
                        {
                            events.Add(new SilsProductionEvent("PRODUCTION_UNPROCESSED_RELEASE", binding.Id, binding.RootId, scan, null, null, "Physical release alone is not a qualified production Exit"));
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Selects Works whose token root equals the binding's root; retirement needs exactly one.
        /// </summary>
        internal sealed class RootOwnerPredicate : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            public SilsProductionBinding Binding;

            internal RootOwnerPredicate(SilsProductionBinding binding)
            {
                Binding = binding;
            }

            public override bool Invoke(string workId, WorkRuntimeState w)
            {
                return w.tokenRootIdValue == Binding.RootId;
            }
        }

        /// <summary>
        /// Produces a retirement for an ExitQualified item whose terminal Work is unchanged since
        /// qualification. Items in any other phase yield None and are skipped by Choose.
        /// </summary>
        internal sealed class RetirementBuilder : FSharpFunc<Tuple<string, SilsProductionItem>, FSharpOption<SilsProductionRetirement>>
        {
            public long scan;
            public ScanState kernel;

            internal RetirementBuilder(long scan, ScanState kernel)
            {
                this.scan = scan;
                this.kernel = kernel;
            }

            public override FSharpOption<SilsProductionRetirement> Invoke(Tuple<string, SilsProductionItem> entry)
            {
                SilsProductionItem item = entry.Item2;
                if (!item.productionPhase.Equals(SilsProductionPhase.ProductionExitQualified, LanguagePrimitives.GenericEqualityComparer))
                {
                    return null;
                }
                SilsProductionBinding binding = item.productionBinding;
                WorkRuntimeState terminal = FindWorkRuntime(kernel, binding.TerminalWorkId);
                FSharpOption<int> recorded = item.terminalExecutionId;
                // The recorded terminal execution id is the epoch the retirement refers to; a
                // qualified item without one throws.
                int epoch = recorded != null ? recorded.Value : fail<int>("Qualified terminal epoch is absent");
                FSharpOption<long> qualified = item.qualifiedTime;
                // Qualification must come from an earlier scan, so an item qualified at scan 5 can
                // first retire at scan 6.
                demand(qualified != null && qualified.Value < scan, "Exit retirement needs a prior committed qualification");
                // The terminal Work must still be in Finish, not on its initial finished flag, on
                // the recorded execution epoch and holding this binding's root.
                demand(terminal.phaseValue.Equals(Melronor.Core.Phase.Finish, LanguagePrimitives.GenericEqualityComparer)
                    && !terminal.initialFinishedFlag
                    && terminal.execIdValue == epoch
                    && terminal.tokenRootIdValue == binding.RootId, "Qualified terminal ownership/epoch changed before retirement");
                demand(MapModule.Count<string, WorkRuntimeState>(MapModule.Filter<string, WorkRuntimeState>(new RootOwnerPredicate(binding), kernel.works)) == 1, "A retiring root must have exactly one canonical logical host");
                return FSharpOption<SilsProductionRetirement>.Some(new SilsProductionRetirement(binding.Id, binding.TerminalWorkId, binding.RootId, epoch));
            }
        }

        internal sealed class RetirementIdSelector : FSharpFunc<SilsProductionRetirement, string>
        {
            internal static readonly RetirementIdSelector Singleton = new RetirementIdSelector();

            public override string Invoke(SilsProductionRetirement r)
            {
                return r.retiredBindingId;
            }
        }

        /// <summary>
        /// True for items still active in the kernel: InProcess or ExitQualified, unless they are
        /// being retired this boundary.
        /// </summary>
        internal sealed class ActiveItemPredicate : OptimizedClosures.FSharpFunc<string, SilsProductionItem, bool>
        {
            public FSharpSet<string> retired;

            internal ActiveItemPredicate(FSharpSet<string> retired)
            {
                this.retired = retired;
            }

            public override bool Invoke(string id, SilsProductionItem item)
            {
                if (retired.Contains(id))
                {
                    return false;
                }
                if (item.productionPhase.Equals(SilsProductionPhase.ProductionInProcess, LanguagePrimitives.GenericEqualityComparer))
                {
                    return true;
                }
                return item.productionPhase.Equals(SilsProductionPhase.ProductionExitQualified, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Sort key (entry scan, binding id). It reads admittedAtScanTime.Value, so it relies on
        /// only pending-admission items reaching it, which the eligibility filter ensures by phase.
        /// </summary>
        internal sealed class AdmissionSortKeySelector : FSharpFunc<SilsProductionItem, Tuple<long, string>>
        {
            internal static readonly AdmissionSortKeySelector Singleton = new AdmissionSortKeySelector();

            public override Tuple<long, string> Invoke(SilsProductionItem item)
            {
                return new Tuple<long, string>(item.admittedAtScanTime.Value, item.productionBinding.Id);
            }
        }

        /// <summary>
        /// An item is admissible when it is pending admission and its body was last seen on the
        /// entry conveyor. Its entry Work must also be Ready, not initially finished, hold no root
        /// (0), and have neither output intent nor latch memory set.
        /// </summary>
        internal sealed class AdmissionEligibilityFilter : FSharpFunc<SilsProductionItem, bool>
        {
            public ScanState kernel;
            public SilsProductionState state;

            internal AdmissionEligibilityFilter(ScanState kernel, SilsProductionState state)
            {
                this.kernel = kernel;
                this.state = state;
            }

            public override bool Invoke(SilsProductionItem item)
            {
                WorkRuntimeState entry = FindWorkRuntime(kernel, item.productionBinding.EntryWorkId);
                if (item.productionPhase.Equals(SilsProductionPhase.ProductionPendingLogicalAdmission, LanguagePrimitives.GenericEqualityComparer)
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(state.lastPhysical[item.productionBinding.Id].conveyorId, FSharpOption<string>.Some(item.productionBinding.EntryConveyorId))
                    && entry.phaseValue.Equals(Melronor.Core.Phase.Ready, LanguagePrimitives.GenericEqualityComparer)
                    && !entry.initialFinishedFlag
                    && entry.tokenRootIdValue == 0
                    && !entry.outputIntentFlag)
                {
                    return !entry.latchMemFlag;
                }
                return false;
            }
        }

        internal sealed class TrackedItemSelector : FSharpFunc<Tuple<string, SilsProductionItem>, SilsProductionItem>
        {
            internal static readonly TrackedItemSelector Singleton = new TrackedItemSelector();

            public override SilsProductionItem Invoke(Tuple<string, SilsProductionItem> entry)
            {
                return entry.Item2;
            }
        }

        internal sealed class OtherRootPredicate : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            public SilsProductionBinding Binding;

            internal OtherRootPredicate(SilsProductionBinding binding)
            {
                Binding = binding;
            }

            public override bool Invoke(string workId, WorkRuntimeState w)
            {
                return w.tokenRootIdValue != Binding.RootId;
            }
        }

        /// <summary>
        /// Builds the admission for a chosen item, stamping the entry Work's current execution id.
        /// </summary>
        internal sealed class AdmissionBuilder : FSharpFunc<SilsProductionItem, SilsProductionAdmission>
        {
            public ScanState kernel;

            internal AdmissionBuilder(ScanState kernel)
            {
                this.kernel = kernel;
            }

            public override SilsProductionAdmission Invoke(SilsProductionItem item)
            {
                SilsProductionBinding binding = item.productionBinding;
                WorkRuntimeState entry = FindWorkRuntime(kernel, binding.EntryWorkId);
                // Refuses once the entry Work's execution counter has reached int.MaxValue.
                demand(entry.execIdValue < int.MaxValue, "Entry execution counter exhausted");
                // No Work may already hold this binding's root, so a root is never admitted twice.
                demand(MapModule.ForAll<string, WorkRuntimeState>(new OtherRootPredicate(binding), kernel.works), "Pending admission root is already present");
                return new SilsProductionAdmission(binding.Id, binding.EntryWorkId, binding.RootId, entry.execIdValue);
            }
        }

        internal sealed class BindingRootIdSelector : FSharpFunc<SilsProductionBinding, int>
        {
            internal static readonly BindingRootIdSelector Singleton = new BindingRootIdSelector();

            public override int Invoke(SilsProductionBinding b)
            {
                return b.RootId;
            }
        }

        /// <summary>
        /// Accepts a Work holding no root (0) or holding one of the bound roots.
        /// </summary>
        internal sealed class BoundRootPredicate : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            public FSharpSet<int> bound;

            internal BoundRootPredicate(FSharpSet<int> bound)
            {
                this.bound = bound;
            }

            public override bool Invoke(string workId, WorkRuntimeState w)
            {
                if (w.tokenRootIdValue == 0)
                {
                    return true;
                }
                return bound.Contains(w.tokenRootIdValue);
            }
        }

        /// <summary>
        /// Admissions are keyed by entry Work id in the plan's id set.
        /// </summary>
        internal sealed class AdmissionIdSelector : FSharpFunc<SilsProductionAdmission, string>
        {
            internal static readonly AdmissionIdSelector Singleton = new AdmissionIdSelector();

            public override string Invoke(SilsProductionAdmission a)
            {
                return a.entryWorkIdValue;
            }
        }

        internal sealed class RootIdOfBindingSelector : FSharpFunc<SilsProductionBinding, int>
        {
            internal static readonly RootIdOfBindingSelector Singleton = new RootIdOfBindingSelector();

            public override int Invoke(SilsProductionBinding b)
            {
                return b.RootId;
            }
        }

        /// <summary>
        /// Keeps the (work, exec) key of an owner entry whose mapped root equals root.
        /// </summary>
        internal sealed class OwnerRootMatcher : FSharpFunc<Tuple<Tuple<string, int>, int>, FSharpOption<Tuple<string, int>>>
        {
            public int root;

            internal OwnerRootMatcher(int root)
            {
                this.root = root;
            }

            public override FSharpOption<Tuple<string, int>> Invoke(Tuple<Tuple<string, int>, int> entry)
            {
                if (entry.Item2 == root)
                {
                    return FSharpOption<Tuple<string, int>>.Some(entry.Item1);
                }
                return null;
            }
        }

        /// <summary>
        /// Closed means the map holds an explicit true for the key; an absent key or a false both
        /// count as open.
        /// </summary>
        internal sealed class ClosedCallPredicate : FSharpFunc<Tuple<string, int>, bool>
        {
            public FSharpMap<Tuple<string, int>, bool> callsClosed;

            internal ClosedCallPredicate(FSharpMap<Tuple<string, int>, bool> callsClosed)
            {
                this.callsClosed = callsClosed;
            }

            public override bool Invoke(Tuple<string, int> key)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<bool>>(MapModule.TryFind<Tuple<string, int>, bool>(key, callsClosed), FSharpOption<bool>.Some(true));
            }
        }

        internal sealed class NonRootPredicate : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            public SilsProductionBinding Binding;

            internal NonRootPredicate(SilsProductionBinding binding)
            {
                Binding = binding;
            }

            public override bool Invoke(string workId, WorkRuntimeState w)
            {
                return w.tokenRootIdValue != Binding.RootId;
            }
        }

        /// <summary>
        /// Pairs a Work's id with its execution id when that Work holds the requested root.
        /// </summary>
        internal sealed class RootOwnerLookup : FSharpFunc<Tuple<string, WorkRuntimeState>, FSharpOption<Tuple<string, int>>>
        {
            public int root;

            internal RootOwnerLookup(int root)
            {
                this.root = root;
            }

            public override FSharpOption<Tuple<string, int>> Invoke(Tuple<string, WorkRuntimeState> entry)
            {
                WorkRuntimeState w = entry.Item2;
                if (w.tokenRootIdValue == root)
                {
                    return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(entry.Item1, w.execIdValue));
                }
                return null;
            }
        }

    }
}
