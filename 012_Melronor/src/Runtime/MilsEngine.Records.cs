using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// Field-chain ordering and equality of the fractal topology record, in record field order after
/// the checks its CompareTo makes inline.
/// </summary>
public static partial class MilsEngine
{
    internal static int CompareTopologyTail(MilsFractalTopology @this, MilsFractalTopology obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ExplicitResetMap, obj.ExplicitResetMap)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ProductWorkMap, obj.ProductWorkMap)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ProductSpecMap, obj.ProductSpecMap)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ProductSinkSet, obj.ProductSinkSet)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ForkPeerMap, obj.ForkPeerMap);
    }

    internal static int CompareTopologyTailWith(System.Collections.IComparer comp, MilsFractalTopology @this, MilsFractalTopology obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ExplicitResetMap, obj.ExplicitResetMap)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ProductWorkMap, obj.ProductWorkMap)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ProductSpecMap, obj.ProductSpecMap)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ProductSinkSet, obj.ProductSinkSet)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ForkPeerMap, obj.ForkPeerMap);
    }

    internal static bool EqualsTopologyWith(MilsFractalTopology @this, MilsFractalTopology obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        if (obj == null) return false;
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.BottomUpWorkList, obj.BottomUpWorkList)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.CallerStrataList, obj.CallerStrataList)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ExplicitResetMap, obj.ExplicitResetMap)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ProductWorkMap, obj.ProductWorkMap)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ProductSpecMap, obj.ProductSpecMap)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ProductSinkSet, obj.ProductSinkSet)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ForkPeerMap, obj.ForkPeerMap);
    }
}

/// <summary>
/// Field-chain ordering of the default command group record after the checks its CompareTo makes
/// inline.
/// </summary>
public static partial class RuntimeEngine
{
    internal static int CompareGroupRest(DefaultCmdGroup @this, DefaultCmdGroup obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.observeWorkIds, obj.observeWorkIds)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.allSelfLooping, obj.allSelfLooping)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.repeatDeclared, obj.repeatDeclared)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.anyRepeatDeclared, obj.anyRepeatDeclared)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.isProductOnly, obj.isProductOnly);
    }

    internal static int CompareGroupRestWith(System.Collections.IComparer comp, DefaultCmdGroup @this, DefaultCmdGroup obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.observeWorkIds, obj.observeWorkIds)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.allSelfLooping, obj.allSelfLooping)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.repeatDeclared, obj.repeatDeclared)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.anyRepeatDeclared, obj.anyRepeatDeclared)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.isProductOnly, obj.isProductOnly);
    }
}
