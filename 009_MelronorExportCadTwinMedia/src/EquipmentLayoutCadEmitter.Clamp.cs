using System;

namespace Melronor.Export.CadTwinMedia;

public static partial class EquipmentLayoutCadEmitter
{
    /// <summary>x held inside [lo, hi]; when lo is above hi the result is lo.</summary>
    internal static double clamp(double lo, double hi, double x)
    {
        return Math.Max(lo, Math.Min(hi, x));
    }
}
