using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// Ordering of the MILS token context, field by field in record order.
/// </summary>
public static partial class MilsEngine
{
    internal static int hxr(MilsTokenContext @this, MilsTokenContext obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.EnabledValue, obj.EnabledValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.DefaultTokenMapValue, obj.DefaultTokenMapValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.BySpecIdValue, obj.BySpecIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.CmdSpecByWorkIdValue, obj.CmdSpecByWorkIdValue)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.IncomingTransferSourcesByTargetValue, obj.IncomingTransferSourcesByTargetValue);
    }

    internal static int hxs(System.Collections.IComparer comp, MilsTokenContext @this, MilsTokenContext obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.EnabledValue, obj.EnabledValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.DefaultTokenMapValue, obj.DefaultTokenMapValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.BySpecIdValue, obj.BySpecIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.CmdSpecByWorkIdValue, obj.CmdSpecByWorkIdValue)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.IncomingTransferSourcesByTargetValue, obj.IncomingTransferSourcesByTargetValue);
    }
}
