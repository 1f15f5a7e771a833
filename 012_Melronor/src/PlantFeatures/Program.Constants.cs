/*
 * Static holder for the fixed list of PLC export targets as (key, display name) pairs, a writable
 * generation counter, and a check that tells whether an IR scalar holds a finite number.
 */
namespace PlantFeatures;

internal static class PlcTargets
{
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>> Targets = (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons((new System.Tuple<string, string>("ls-xgi", "LS ELECTRIC XGI (XG5000)")), (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons((new System.Tuple<string, string>("siemens-s71500", "Siemens SIMATIC S7-1500 (TIA Portal)")), (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons((new System.Tuple<string, string>("mitsubishi-iqr", "Mitsubishi MELSEC iQ-R (GX Works3)")), (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons((new System.Tuple<string, string>("omron-nx", "OMRON Sysmac NX/NJ")), (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons((new System.Tuple<string, string>("rockwell-l8x", "Rockwell ControlLogix L8x (Studio 5000)")), (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons((new System.Tuple<string, string>("beckhoff-twincat3", "Beckhoff TwinCAT 3")), (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons((new System.Tuple<string, string>("codesys-v35", "CODESYS Control V3.5")), (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons((new System.Tuple<string, string>("plcopen-xml", "IEC 61131-10 PLCopen XML (TC6)")), (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons((new System.Tuple<string, string>("iec-st", "IEC 61131-3 Structured Text (5-Zone ST)")), (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Empty)))))))))))))))))));

	/// <summary>
	/// Like Targets, hidden from debugger views; one static value shared process-wide, starting at
	/// zero.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static int Generation = 0;

	/// <summary>
	/// False only for a Real or LReal that is NaN or infinite; every other kind, integers and
	/// booleans included, counts as finite, so a RealValue of positive infinity gives false.
	/// </summary>
	internal static bool IsFiniteScalar(Melronor.Ir.ScalarValue value)
	{
		return value switch
		{
			Melronor.Ir.ScalarValue.RealValue realValue => float.IsFinite(realValue.Item),
			Melronor.Ir.ScalarValue.LRealValue lRealValue => double.IsFinite(lRealValue.Item),
			_ => true,
		};
	}
}
