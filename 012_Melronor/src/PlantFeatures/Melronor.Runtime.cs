/*
 * Holds shared starting values: an empty plant feature state, a 4x4 identity matrix and a mutable
 * counter, each held in one static field.
 */
namespace PlantFeatures
{
    internal static class PlantStateDefaults
    {
        /// <summary>
        /// Built from immutable F# maps and an empty list, so one instance can be shared. The ten
        /// arguments are positional and must follow the constructor's order, including the two
        /// string-to-bool maps.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Melronor.Ir.PlantFeatureState EmptyFeatureState = new Melronor.Ir.PlantFeatureState(Microsoft.FSharp.Collections.MapModule.Empty<string, Melronor.Ir.PlantPneumaticState>(), Microsoft.FSharp.Collections.MapModule.Empty<string, Melronor.Ir.PlantProductState>(), Microsoft.FSharp.Collections.MapModule.Empty<string, int>(), Microsoft.FSharp.Collections.MapModule.Empty<string, bool>(), Microsoft.FSharp.Collections.MapModule.Empty<string, bool>(), Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.PlantContactState>.Empty, Microsoft.FSharp.Collections.MapModule.Empty<string, Melronor.Ir.PlantFrameState>(), Microsoft.FSharp.Collections.MapModule.Empty<string, Melronor.Ir.PlantIkState>(), Microsoft.FSharp.Collections.MapModule.Empty<string, Melronor.Ir.PlantSyncState>(), Microsoft.FSharp.Collections.MapModule.Empty<string, Melronor.Ir.PlantFourBarState>());

        /// <summary>
        /// Ones sit at indices 0, 5, 10 and 15, so row- or column-major reading gives the same
        /// matrix. Only the reference is readonly: copy before writing elements.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly double[] IdentityMatrix = new double[] {
        1, 
        0, 
        0, 
        0, 
        0, 
        1, 
        0, 
        0, 
        0, 
        0, 
        1, 
        0, 
        0, 
        0, 
        0, 
        1};

        /// <summary>
        /// Not readonly, so any code in the assembly can change this shared value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Counter = 0;
    }

}
