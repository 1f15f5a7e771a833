/*
 * Builds shared default scan values once, in the static constructor: an empty scan observation, an
 * empty production scan frame and a default tracker configuration. These three are readonly after
 * that, while Counter stays writable. The debugger hides every field.
 */
namespace PlantFeatures {
internal static class ScanDefaults {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly Melronor.Runtime.ProductionManagement.WorkScanObservationV2 EmptyObservation;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly Melronor.Runtime.ProductionManagement.ProductionScanFrameV2 EmptyFrame;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly Melronor.Runtime.ProductionManagement.TrackerConfig DefaultTrackerConfig;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static int Counter;

	/// <summary>
	/// The runtime runs this once, before the type is first used, so each readonly field is
	/// assigned exactly once.
	/// </summary>
	static ScanDefaults()
	{
		EmptyObservation = new Melronor.Runtime.ProductionManagement.WorkScanObservationV2(0, null, null, false, false, false, null, 0);
		// Collection arguments get F# empty lists, maps and sets, while the earlier reference
		// arguments are null.
		EmptyFrame = new Melronor.Runtime.ProductionManagement.ProductionScanFrameV2(null, null, null, null, null, null, true, true, false, null, false, false, false, false, false, false, false, 0, Microsoft.FSharp.Collections.FSharpList<int>.Empty, Microsoft.FSharp.Collections.FSharpList<string>.Empty, Microsoft.FSharp.Collections.MapModule.Empty<int, string>(), Microsoft.FSharp.Collections.MapModule.Empty<int, Microsoft.FSharp.Collections.FSharpList<int>>(), Microsoft.FSharp.Collections.SetModule.Empty<string>(), Microsoft.FSharp.Collections.SetModule.Empty<string>(), Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.ProductionManagement.ExplicitFaultObservation>.Empty);
		DefaultTrackerConfig = new Melronor.Runtime.ProductionManagement.TrackerConfig(0.0, 0L, 0.25, 1500, 0L, "exec-default", "melronor-runtime", 1, "MILS_MODEL");
	}
}
}
