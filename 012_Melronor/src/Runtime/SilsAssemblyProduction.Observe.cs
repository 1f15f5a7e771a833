using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime;

public static partial class SilsAssemblyProduction
{
    /// <summary>
    /// Observes the assembly boundary of one scan, as SilsProduction.observe does for single
    /// products: a repeated observation must rebuild the stored physical images exactly; a new one
    /// must be the scan after the last commit, and the previous snapshots must rebuild the
    /// committed images. The state keeps its items and takes the new images; the events are those
    /// pending since the last commit (transfers and exits are raised by commit).
    /// </summary>
    public static SilsAssemblyObservation observe(SilsAssemblyPolicy policy, ControlProjectIr ir, FSharpList<PlantProgram> plants, long scan, FSharpMap<string, PlantSnapshot> previousDevices, FSharpMap<string, PlantSnapshot> devices, SilsAssemblyState state)
    {
        TopologyCache topo = buildTopology(policy, ir, plants);
        FSharpMap<string, SilsAssemblyPhysical> imagesNow = physicalImages(topo, scan, devices);
        if (scan == state.lastObservedScan)
        {
            demand(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(imagesNow, state.lastPhysical), "Conflicting duplicate assembly observation");
            return new SilsAssemblyObservation(state, state.pendingEvents);
        }
        demand(scan == state.lastCommittedScan + 1L && scan > state.lastObservedScan, "Assembly boundary was skipped or moved backwards");
        FSharpMap<string, SilsAssemblyPhysical> imagesOld = physicalImages(topo, scan - 1L > 0L ? scan - 1L : 0L, previousDevices);
        demand(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(imagesOld, state.lastPhysical), "Previous physical state does not match the committed assembly observation");
        SilsAssemblyState next = new SilsAssemblyState(state.components, state.assemblies, state.workExecOwners, state.nextAdmissionOrder, scan, state.lastCommittedScan, imagesNow, state.rejections, state.rejectionKeys, state.pendingEvents);
        return new SilsAssemblyObservation(next, state.pendingEvents);
    }
}
