/*
 * Builds the starting assembly-production state and looks up per-work runtime state. initialize
 * derives a topology cache from the policy, IR and plant programs, then passes it to
 * physicalImages, which turns every component and assembly definition into a physical image at
 * scan 0. It then checks that each component and each assembly carrier begins on its staging
 * conveyor. After that it seeds item maps from the policy bindings and packs everything into a
 * fresh SilsAssemblyState. GetWorkRuntimeState reads a scan state's works map by id and routes an
 * unknown id to fail.
 */
namespace Melronor.Runtime;

using System;
using System.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

// MELRONOR — SilsAssemblyProduction
public static partial class SilsAssemblyProduction
{
    /// <summary>
    /// Maps both definition tables of the topology cache into one id-keyed map of physical images
    /// for the given scan, reading live values from devices through the two mapper objects.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsAssemblyPhysical> physicalImages(global::Melronor.Runtime.SilsAssemblyProduction.TopologyCache topo, long scan, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.PlantSnapshot> devices) => ((global::System.Func<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsAssemblyPhysical>>)(() => {
        // The component mapper captures scan and devices, so every component entry is imaged
        // against the same scan number and the same device snapshot.
        var ground = (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::System.Tuple<global::Melronor.Ir.SilsAssemblyComponentBinding, global::Melronor.Ir.PlantProgram, global::Melronor.Ir.PlantConveyor, global::Melronor.Ir.PlantConveyor, global::Melronor.Ir.PlantInitialProduct, global::Melronor.Ir.PlantPhotoeye, global::Melronor.Ir.PlantPhotoeye, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpSet<string>>>>, global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyPhysical>>)(new global::Melronor.Runtime.SilsAssemblyProduction.ComponentPhysicalMapper(scan, devices));
        // Map.toList yields entries in ascending key order, so the resulting list of (id, image)
        // pairs is ordered by component-table key.
        var ground0 = (global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyPhysical>>)(global::Microsoft.FSharp.Collections.ListModule.Map<global::System.Tuple<string, global::System.Tuple<global::Melronor.Ir.SilsAssemblyComponentBinding, global::Melronor.Ir.PlantProgram, global::Melronor.Ir.PlantConveyor, global::Melronor.Ir.PlantConveyor, global::Melronor.Ir.PlantInitialProduct, global::Melronor.Ir.PlantPhotoeye, global::Melronor.Ir.PlantPhotoeye, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpSet<string>>>>, global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyPhysical>>(ground, global::Microsoft.FSharp.Collections.MapModule.ToList<string, global::System.Tuple<global::Melronor.Ir.SilsAssemblyComponentBinding, global::Melronor.Ir.PlantProgram, global::Melronor.Ir.PlantConveyor, global::Melronor.Ir.PlantConveyor, global::Melronor.Ir.PlantInitialProduct, global::Melronor.Ir.PlantPhotoeye, global::Melronor.Ir.PlantPhotoeye, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpSet<string>>>>(topo.ComponentDefinitionTable)));
        // Assembly (product) entries have a different tuple shape: a list of strings in place of
        // the two conveyors, and a bare set in place of the wrapped one. That is why they need
        // their own mapper.
        var sink = (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::System.Tuple<global::Melronor.Ir.SilsAssemblyProductBinding, global::Melronor.Ir.PlantProgram, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Melronor.Ir.PlantInitialProduct, global::Melronor.Ir.PlantPhotoeye, global::Melronor.Ir.PlantPhotoeye, global::Microsoft.FSharp.Collections.FSharpSet<string>>>, global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyPhysical>>)(new global::Melronor.Runtime.SilsAssemblyProduction.ProductPhysicalMapper(scan, devices));
        // Same key-ordered mapping as for components, applied to the assembly definition table.
        var sink0 = (global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyPhysical>>)(global::Microsoft.FSharp.Collections.ListModule.Map<global::System.Tuple<string, global::System.Tuple<global::Melronor.Ir.SilsAssemblyProductBinding, global::Melronor.Ir.PlantProgram, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Melronor.Ir.PlantInitialProduct, global::Melronor.Ir.PlantPhotoeye, global::Melronor.Ir.PlantPhotoeye, global::Microsoft.FSharp.Collections.FSharpSet<string>>>, global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyPhysical>>(sink, global::Microsoft.FSharp.Collections.MapModule.ToList<string, global::System.Tuple<global::Melronor.Ir.SilsAssemblyProductBinding, global::Melronor.Ir.PlantProgram, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Melronor.Ir.PlantInitialProduct, global::Melronor.Ir.PlantPhotoeye, global::Melronor.Ir.PlantPhotoeye, global::Microsoft.FSharp.Collections.FSharpSet<string>>>(topo.AssemblyDefinitionTable)));
        // Components come first and assemblies second. Because Map.ofList keeps the last value for
        // a repeated key, an assembly image replaces a component image that maps to the same id.
        return global::Microsoft.FSharp.Collections.MapModule.OfList<string, global::Melronor.Runtime.SilsAssemblyPhysical>(global::Microsoft.FSharp.Core.Operators.op_Append<global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyPhysical>>(ground0, sink0));
    }))();

    /// <summary>
    /// Builds the initial state; the staging checks run before any item or state object is created.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static global::Melronor.Runtime.SilsAssemblyState initialize(global::Melronor.Ir.SilsAssemblyPolicy policy, global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.PlantProgram> plants, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.PlantSnapshot> devices) => ((global::System.Func<global::Melronor.Runtime.SilsAssemblyState>)(() => {
        // The topology is built once here and shared by the image step below.
        var topo = (global::Melronor.Runtime.SilsAssemblyProduction.TopologyCache)(global::Melronor.Runtime.SilsAssemblyProduction.buildTopology(policy, ir, plants));
        // Scan 0 is used for the starting images.
        var physical = (global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsAssemblyPhysical>)(global::Melronor.Runtime.SilsAssemblyProduction.physicalImages(topo, 0L, devices));
        // Each policy component must already sit on its own staging conveyor in the scan-0 images.
        foreach (var component in policy.Components)
        {
            // The map indexer throws if the component id has no image, before demand is reached.
            // Option equality is structural, so None never matches. Example: with staging conveyor
            // S1, Some "S1" passes, while Some "L2" or None hands demand false with "Component
            // must start in staging: " plus the id.
            global::Melronor.Runtime.SilsAssemblyProduction.demand(global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(physical[component.Id].conveyorId, global::Microsoft.FSharp.Core.FSharpOption<string>.Some(component.StagingConveyorId)), "Component must start in staging: " + component.Id);
        }
        // The same starting-position rule applies to assembly carriers, using their carrier
        // staging conveyor.
        foreach (var assembly in policy.Assemblies)
        {
            // As above, a missing image throws from the indexer, and a None or different conveyor
            // gives demand false with the assembly id in the message.
            global::Melronor.Runtime.SilsAssemblyProduction.demand(global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(physical[assembly.Id].conveyorId, global::Microsoft.FSharp.Core.FSharpOption<string>.Some(assembly.CarrierStagingConveyorId)), "Assembly carrier must start in carrier staging: " + assembly.Id);
        }
        // The factory converts a component binding into an (id, item) pair; the id returned by the
        // factory becomes the map key.
        var _gcn = (global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsAssemblyComponentBinding, global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyComponentItem>>)(SilsAssemblyProduction.ComponentItemFactory.Instance);
        var _gco = (global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyComponentItem>>)(global::Microsoft.FSharp.Collections.ListModule.Map<global::Melronor.Ir.SilsAssemblyComponentBinding, global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyComponentItem>>(_gcn, policy.Components));
        // If two bindings yield the same id, Map.ofList keeps the later one, so the map can hold
        // fewer entries than policy.Components.
        var _gci = (global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsAssemblyComponentItem>)(global::Microsoft.FSharp.Collections.MapModule.OfList<string, global::Melronor.Runtime.SilsAssemblyComponentItem>(_gco));
        // The same keyed construction is used for assembly bindings, via the product item factory.
        var assemblies = (global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsAssemblyProductBinding, global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyItem>>)(SilsAssemblyProduction.ProductItemFactory.Instance);
        var _gcu = (global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.SilsAssemblyProductBinding>)(policy.Assemblies);
        var _gcv = (global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyItem>>)(global::Microsoft.FSharp.Collections.ListModule.Map<global::Melronor.Ir.SilsAssemblyProductBinding, global::System.Tuple<string, global::Melronor.Runtime.SilsAssemblyItem>>(assemblies, _gcu));
        // Repeated ids collapse here too, keeping the last binding's item.
        var _gcw = (global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsAssemblyItem>)(global::Microsoft.FSharp.Collections.MapModule.OfList<string, global::Melronor.Runtime.SilsAssemblyItem>(_gcv));
        // The argument order is: component items, assembly items, an empty map keyed by (string,
        // int), the literal 1, two -1 values, the physical images, then empty rejection list,
        // empty string set and empty event list.
        var s = (global::Melronor.Runtime.SilsAssemblyState)(new global::Melronor.Runtime.SilsAssemblyState(_gci, _gcw, global::Microsoft.FSharp.Collections.MapModule.Empty<global::System.Tuple<string, int>, int>(), 1, -1L, -1L, physical, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.SilsAssemblyRejection>.Empty, global::Microsoft.FSharp.Collections.SetModule.Empty<string>(), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.SilsAssemblyEvent>.Empty));
        // The summary value is discarded. Because it runs on the new state before return, any
        // exception it throws surfaces from initialize.
        var _ = (global::Melronor.Runtime.SilsAssemblySummary)(global::Melronor.Runtime.SilsAssemblyProduction.summary(s));
        return s;
    }))();

    /// <summary>
    /// Returns the work runtime state stored under id in the scan state's works map.
    /// </summary>
    internal static global::Melronor.Runtime.WorkRuntimeState GetWorkRuntimeState(global::Melronor.Runtime.ScanState kernel, string id) => ((global::System.Func<global::Melronor.Runtime.WorkRuntimeState>)(() => {
        {
            // TryFind returns an option, so a missing id is not an exception at this point.
            var _pat_044f89b_1 = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Runtime.WorkRuntimeState>(id, kernel.works);
            // F# represents None as null, so a non-null result means the id was found and
            // execution falls through to read Value.
            if (_pat_044f89b_1 != null)
            {
            }
            else
            {
                // Because fail is generic, this call types as WorkRuntimeState; whatever it
                // produces for "Unknown Work " plus the id is what the caller gets.
                return global::Melronor.Runtime.SilsAssemblyProduction.fail<global::Melronor.Runtime.WorkRuntimeState>("Unknown Work " + id);
            }
            var w = (global::Melronor.Runtime.WorkRuntimeState)(_pat_044f89b_1.Value);
            return w;
        }
    }))();
}
