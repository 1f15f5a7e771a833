using Microsoft.FSharp.Core;

namespace PlantFeatures;

/// <summary>
/// Ordering of typed snapshot plans, field by field in record order (IR, bindings, guards, pulse
/// bindings, required inputs); it gives 0 exactly when all fields are equal, as Equals does.
/// </summary>
internal static class SnapshotPlanComparer
{
    internal static int CompareSnapshotPlans(Melronor.Runtime.TypedSnapshotPlan @this, Melronor.Runtime.TypedSnapshotPlan obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.controlIr, obj.controlIr)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.scalarBindings, obj.scalarBindings)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.guardExpressions, obj.guardExpressions)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.pulseBindingList, obj.pulseBindingList)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.requiredInputSet, obj.requiredInputSet);
    }

    internal static int CompareSnapshotPlansWithComparer(System.Collections.IComparer comp, Melronor.Runtime.TypedSnapshotPlan @this, Melronor.Runtime.TypedSnapshotPlan obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.controlIr, obj.controlIr)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.scalarBindings, obj.scalarBindings)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.guardExpressions, obj.guardExpressions)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.pulseBindingList, obj.pulseBindingList)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.requiredInputSet, obj.requiredInputSet);
    }
}
