/*
 * Converts an IR scalar into the plant value a port's type expects, returning the caller's
 * fallback when the scalar kind doesn't fit or a float is NaN or infinite.
 */
using Melronor.Ir;

namespace Melronor.ArtifactScan;

public static class ArtifactScanClosedLoop
{
	public static PlantValue scalarToPlant(PlantPortType expected, ScalarValue sv, PlantValue fallbackSafe)
	{
		if (expected.IsPlantInt32Type)
		{
			return sv is ScalarValue.IntegerValue i ? PlantValue.NewPlantInt32(i.Item) : fallbackSafe;
		}
		if (expected.IsPlantFloat32Type)
		{
			switch (sv)
			{
				case ScalarValue.RealValue f when float.IsFinite(f.Item):
					return PlantValue.NewPlantFloat32(f.Item);
				case ScalarValue.LRealValue f when double.IsFinite(f.Item):
					return PlantValue.NewPlantFloat32((float)f.Item);
				case ScalarValue.IntegerValue i:
					return PlantValue.NewPlantFloat32((float)i.Item);
				default:
					return fallbackSafe;
			}
		}
		// Any port type other than Int32 or Float32 is handled as Boolean.
		return sv is ScalarValue.BooleanValue b ? PlantValue.NewPlantBool(b.Item) : fallbackSafe;
	}
}
