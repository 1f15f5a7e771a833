namespace PlantFeatures
{

internal static class PlantStateDefaults2
{
    internal static readonly global::Melronor.Ir.PlantFeatureState EmptyFeatureState;
    
    internal static int PendingCount;
    
    static PlantStateDefaults2()
    {
        PlantFeatures.PlantStateDefaults2.EmptyFeatureState = new global::Melronor.Ir.PlantFeatureState(
        global::Microsoft.FSharp.Collections.MapModule.Empty<string, global::Melronor.Ir.PlantPneumaticState>(), 
        global::Microsoft.FSharp.Collections.MapModule.Empty<string, global::Melronor.Ir.PlantProductState>(), 
        global::Microsoft.FSharp.Collections.MapModule.Empty<string, int>(), 
        global::Microsoft.FSharp.Collections.MapModule.Empty<string, bool>(), 
        global::Microsoft.FSharp.Collections.MapModule.Empty<string, bool>(), 
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.PlantContactState>.Empty, 
        global::Microsoft.FSharp.Collections.MapModule.Empty<string, global::Melronor.Ir.PlantFrameState>(), 
        global::Microsoft.FSharp.Collections.MapModule.Empty<string, global::Melronor.Ir.PlantIkState>(), 
        global::Microsoft.FSharp.Collections.MapModule.Empty<string, global::Melronor.Ir.PlantSyncState>(), 
        global::Microsoft.FSharp.Collections.MapModule.Empty<string, global::Melronor.Ir.PlantFourBarState>());
    }
}
}
