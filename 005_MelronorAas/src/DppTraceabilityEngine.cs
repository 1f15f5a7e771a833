/*
 * Supplies ordering, equality and hashing for carbon footprint and governance option records, plus
 * small helpers for formatting numbers and durations, checking identity uniqueness, building alias
 * maps and cleaning idShort strings. Comparisons walk the fields in a fixed order and return at
 * the first non-zero result, and several take a leading int so that an earlier comparison result
 * can be chained in. Comparison and equality come in pairs: one form uses the default generic
 * comparer or ER equality, and the other takes an explicit IComparer or IEqualityComparer. Hashing
 * always takes the equality comparer. The number formatters go through the InvariantCulture
 * exposed by AasRepositoryHelpers.ConceptSpecCatalog. Both identity helpers report conflicts by
 * throwing ArgumentException with an error code as the parameter name.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Net.Http;
using System.Net.Http.Headers;
using static Melronor.Aas.AasxSemantics;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace Melronor.Aas
{
public static partial class DppTraceabilityEngine
{
    internal const string IdtaCarbonFootprintSubmodelUri = "https://admin-shell.io/idta/CarbonFootprint/CarbonFootprint/1/0";

    /// <summary>
    /// Orders two footprint option records. A positive n is returned as it stands. Otherwise the
    /// records are compared by QuantityOfMeasure2, then PublicationDateValue by ordinal code units,
    /// then ExplicitPcfCo2eqOptValue, and control passes to CompareFootprintOptionsRest only when
    /// all three tie. Each stage returns as soon as it yields a non-zero value, so the sign of the
    /// result comes from the first differing field.
    /// </summary>
    internal static int CompareFootprintOptions(CarbonFootprintOptions @this, CarbonFootprintOptions obj, int n, Unit unitVar = null)
    {
        // Only a positive n short-circuits; zero or a negative n lets the field comparison run.
        if (n > 0)
        {
            return n;
        }
        int res = 0;
        IComparer comp = LanguagePrimitives.GenericComparer;
        double item = @this.QuantityOfMeasure2;
        double item2 = obj.QuantityOfMeasure2;
        if (item < item2)
        {
            res = -1;
        }
        else if (item > item2)
        {
            res = 1;
        }
        else
        {
            // This is reached only when neither < nor > held. == is then false only if a side is
            // NaN, and that case is left to the generic comparer.
            if (item == item2)
            {
                res = 0;
            }
            else
            {
                res = HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2);
            }
        }
        if (res < 0)
        {
            return res;
        }
        else if (res > 0)
        {
            return res;
        }
        else
        {
            // Ordinal comparison works on UTF-16 code units, so "B" sorts before "a" and culture
            // plays no part; the returned value may be larger than 1 in magnitude.
            int num = string.CompareOrdinal(@this.PublicationDateValue, obj.PublicationDateValue);
            if (num < 0)
            {
                return num;
            }
            else if (num > 0)
            {
                return num;
            }
            else
            {
                // This stage uses the default generic comparer rather than a caller-supplied one.
                int num2 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.ExplicitPcfCo2eqOptValue,
                    obj.ExplicitPcfCo2eqOptValue);
                if (num2 < 0)
                {
                    return num2;
                }
                else if (num2 > 0)
                {
                    return num2;
                }
                else
                {
                    return CompareFootprintOptionsRest(@this, obj, null);
                }
            }
        }
    }

    /// <summary>
    /// Same field order and short-circuiting as CompareFootprintOptions, but the caller's IComparer
    /// decides the NaN fallback, the explicit footprint option and the rest of the comparison
    /// through CompareFootprintOptionsRestWith. The publication date still uses ordinal string
    /// comparison whatever comp is.
    /// </summary>
    internal static int CompareFootprintOptionsWith(IComparer comp, CarbonFootprintOptions @this, CarbonFootprintOptions objTemp, int n, Unit unitVar = null)
    {
        if (n > 0)
        {
            return n;
        }
        int res = 0;
        double item = @this.QuantityOfMeasure2;
        double item2 = objTemp.QuantityOfMeasure2;
        if (item < item2)
        {
            res = -1;
        }
        else if (item > item2)
        {
            res = 1;
        }
        else
        {
            if (item == item2)
            {
                res = 0;
            }
            else
            {
                res = HashCompare.GenericComparisonWithComparerIntrinsic(comp, item, item2);
            }
        }
        if (res < 0)
        {
            return res;
        }
        else if (res > 0)
        {
            return res;
        }
        else
        {
            int num = string.CompareOrdinal(@this.PublicationDateValue, objTemp.PublicationDateValue);
            if (num < 0)
            {
                return num;
            }
            else if (num > 0)
            {
                return num;
            }
            else
            {
                int num2 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ExplicitPcfCo2eqOptValue,
                    objTemp.ExplicitPcfCo2eqOptValue);
                if (num2 < 0)
                {
                    return num2;
                }
                else if (num2 > 0)
                {
                    return num2;
                }
                else
                {
                    return CompareFootprintOptionsRestWith(comp, @this, objTemp, null);
                }
            }
        }
    }

    /// <summary>
    /// Folds eleven fields into one int, starting from ExplanatoryStatementOptValue and ending with
    /// CalculationMethod2. Each step computes constant + (fieldHash + (res &lt;&lt; 6) + (res
    /// &gt;&gt; 2)), so reordering the fields changes every hash. Starting from res = 0, the first
    /// step reduces to the constant plus the explanatory statement's hash. The arithmetic wraps
    /// silently in the default unchecked context.
    /// </summary>
    internal static int HashFootprintOptions(IEqualityComparer comp, CarbonFootprintOptions @this, Unit unitVar = null)
    {
        int res = 0;
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ExplanatoryStatementOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.MaterialCo2eqKgOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GridEmissionFactorOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.MachinePowerKwOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.EnergyKwhOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ExplicitPcfCo2eqOptValue) + ((res << 6) + (res >> 2)));
        // Plain string fields are hashed with string.GetHashCode and contribute 0 when null.
        // String hashes are randomized per process in .NET Core, so these values must not be
        // persisted or compared across runs.
        res = (-1640531527) + (((@this.PublicationDateValue) != null ? ((@this.PublicationDateValue).GetHashCode()) : 0) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.QuantityOfMeasure2) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (((@this.ReferenceImpactUnit2) != null ? ((@this.ReferenceImpactUnit2).GetHashCode()) : 0) + ((res << 6) + (res >> 2)));
        // The list is hashed through its own GetHashCode(comp), so its elements are hashed with
        // the caller's comparer.
        res = (-1640531527) + (@this.LifeCyclePhases2.GetHashCode(comp) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (((@this.CalculationMethod2) != null ? ((@this.CalculationMethod2).GetHashCode()) : 0) + ((res << 6) + (res >> 2)));
        return res;
    }

    /// <summary>
    /// Field-by-field equality under the caller's comparer, checked in the order
    /// ReferenceImpactUnit2, QuantityOfMeasure2, PublicationDateValue, then the six optional
    /// values, returning false at the first mismatch. The quantity uses the == operator, so a NaN
    /// quantity never equals anything here, not even another NaN.
    /// </summary>
    internal static bool EqualFootprintOptionsWith(CarbonFootprintOptions @this, CarbonFootprintOptions obj, IEqualityComparer comp,
        Unit unitVar = null)
    {
        if (string.Equals(@this.ReferenceImpactUnit2, obj.ReferenceImpactUnit2))
        {
            if (@this.QuantityOfMeasure2 == obj.QuantityOfMeasure2)
            {
                if (string.Equals(@this.PublicationDateValue, obj.PublicationDateValue))
                {
                    if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ExplicitPcfCo2eqOptValue, obj.ExplicitPcfCo2eqOptValue))
                    {
                        if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.EnergyKwhOptValue,
                            obj.EnergyKwhOptValue))
                        {
                            if (HashCompare.GenericEqualityWithComparerIntrinsic(comp,
                                @this.MachinePowerKwOptValue, obj.MachinePowerKwOptValue))
                            {
                                if (HashCompare.GenericEqualityWithComparerIntrinsic(comp,
                                    @this.GridEmissionFactorOptValue,
                                    obj.GridEmissionFactorOptValue))
                                {
                                    if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.MaterialCo2eqKgOptValue,
                                        obj.MaterialCo2eqKgOptValue))
                                    {
                                        return HashCompare.GenericEqualityWithComparerIntrinsic(comp,
                                            @this.ExplanatoryStatementOptValue, obj.ExplanatoryStatementOptValue);
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Structural equality with ER semantics. It checks the quantity, the publication date and six
    /// optional values in turn, and the first mismatch returns false.
    /// </summary>
    internal static bool EqualFootprintOptions(CarbonFootprintOptions @this, CarbonFootprintOptions obj, Unit unitVar = null)
    {
        bool sameQuantity;
        double item = @this.QuantityOfMeasure2;
        double item2 = obj.QuantityOfMeasure2;
        if (item == item2)
        {
            sameQuantity = true;
        }
        else
        {
            // item != item is true only for NaN. Two NaN quantities therefore count as equal,
            // while NaN against 3.0 does not.
            if (item != item)
            {
                sameQuantity = !(item2 == item2);
            }
            else
            {
                sameQuantity = false;
            }
        }
        if (sameQuantity)
        {
            if (string.Equals(@this.PublicationDateValue, obj.PublicationDateValue))
            {
                // ER equality treats NaN as equal to NaN, including inside the option values.
                if (HashCompare.GenericEqualityERIntrinsic(@this.ExplicitPcfCo2eqOptValue, obj.ExplicitPcfCo2eqOptValue))
                {
                    if (HashCompare.GenericEqualityERIntrinsic(@this.EnergyKwhOptValue,
                        obj.EnergyKwhOptValue))
                    {
                        if (HashCompare.GenericEqualityERIntrinsic(@this.MachinePowerKwOptValue,
                            obj.MachinePowerKwOptValue))
                        {
                            if (HashCompare.GenericEqualityERIntrinsic(@this.GridEmissionFactorOptValue,
                                obj.GridEmissionFactorOptValue))
                            {
                                if (HashCompare.GenericEqualityERIntrinsic(@this.MaterialCo2eqKgOptValue,
                                    obj.MaterialCo2eqKgOptValue))
                                {
                                    return HashCompare.GenericEqualityERIntrinsic(@this.ExplanatoryStatementOptValue,
                                        obj.ExplanatoryStatementOptValue);
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Compares the second group of governance fields in this order: the AllowedReadBpnsValue
    /// lists, IdentificationLinkBaseUrlValue ordinally, ProductTokenFilterOptValue,
    /// IncludeEquipmentShellValue and finally CarbonFootprintOptValue. It returns at the first
    /// non-zero result. CompareGovernanceOptionsChained calls it once its own fields tie.
    /// </summary>
    internal static int CompareGovernanceOptions(DppGovernanceOptions @this, DppGovernanceOptions obj, Unit unitVar = null)
    {
        int res = 0;
        IComparer comp = LanguagePrimitives.GenericComparer;
        FSharpList<string> item = @this.AllowedReadBpnsValue;
        FSharpList<string> item2 = obj.AllowedReadBpnsValue;
        // F# list comparison is lexicographic, with comp applied to each element, so a list that
        // is a prefix of another sorts first; for example [a] comes before [a; b].
        res = item.CompareTo(item2, comp);
        if (res < 0)
        {
            return res;
        }
        else if (res > 0)
        {
            return res;
        }
        else
        {
            int num = string.CompareOrdinal(@this.IdentificationLinkBaseUrlValue, obj.IdentificationLinkBaseUrlValue);
            if (num < 0)
            {
                return num;
            }
            else if (num > 0)
            {
                return num;
            }
            else
            {
                int num2 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                    @this.ProductTokenFilterOptValue, obj.ProductTokenFilterOptValue);
                if (num2 < 0)
                {
                    return num2;
                }
                else if (num2 > 0)
                {
                    return num2;
                }
                else
                {
                    int res0 = 0;
                    bool item3 = @this.IncludeEquipmentShellValue;
                    bool item4 = obj.IncludeEquipmentShellValue;
                    // Subtracting the 0/1 values gives -1, 0 or 1, so false sorts before true;
                    // true against false yields 1.
                    res0 = (item3 ? 1 : 0) - (item4 ? 1 : 0);
                    if (res0 < 0)
                    {
                        return res0;
                    }
                    else if (res0 > 0)
                    {
                        return res0;
                    }
                    else
                    {
                        return HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                            @this.CarbonFootprintOptValue, obj.CarbonFootprintOptValue);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Entry point for ordering governance options. A positive n is returned unchanged. Otherwise
    /// ManufacturerPartIdOptValue, CustomerPartIdOptValue, DelegatedServiceProviderIdOptValue and
    /// AccessPolicyModeValue are compared in that order, and CompareGovernanceOptions decides the
    /// rest.
    /// </summary>
    internal static int CompareGovernanceOptionsChained(DppGovernanceOptions @this, DppGovernanceOptions obj, int n, Unit unitVar = null)
    {
        if (n > 0)
        {
            return n;
        }
        int num = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.ManufacturerPartIdOptValue,
            obj.ManufacturerPartIdOptValue);
        if (num < 0)
        {
            return num;
        }
        else if (num > 0)
        {
            return num;
        }
        else
        {
            int num2 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                @this.CustomerPartIdOptValue, obj.CustomerPartIdOptValue);
            if (num2 < 0)
            {
                return num2;
            }
            else if (num2 > 0)
            {
                return num2;
            }
            else
            {
                int num3 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                    @this.DelegatedServiceProviderIdOptValue, obj.DelegatedServiceProviderIdOptValue);
                if (num3 < 0)
                {
                    return num3;
                }
                else if (num3 > 0)
                {
                    return num3;
                }
                else
                {
                    int num4;
                    num4 = string.CompareOrdinal(@this.AccessPolicyModeValue, obj.AccessPolicyModeValue);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    else if (num4 > 0)
                    {
                        return num4;
                    }
                    else
                    {
                        return CompareGovernanceOptions(@this, obj, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Explicit-comparer twin of CompareGovernanceOptions. comp is used for the list elements,
    /// ProductTokenFilterOptValue and CarbonFootprintOptValue. The link URL stays ordinal, and the
    /// boolean still puts false before true.
    /// </summary>
    internal static int CompareGovernanceOptionsWith(IComparer comp, DppGovernanceOptions @this, DppGovernanceOptions objTemp, Unit unitVar = null)
    {
        int res = 0;
        FSharpList<string> item = @this.AllowedReadBpnsValue;
        FSharpList<string> item2 = objTemp.AllowedReadBpnsValue;
        res = item.CompareTo(item2, comp);
        if (res < 0)
        {
            return res;
        }
        else
        {
            if (res > 0)
            {
                return res;
            }
            else
            {
                int num = string.CompareOrdinal(@this.IdentificationLinkBaseUrlValue, objTemp.IdentificationLinkBaseUrlValue);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    int num2 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ProductTokenFilterOptValue,
                        objTemp.ProductTokenFilterOptValue);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        int res0 = 0;
                        bool item3 = @this.IncludeEquipmentShellValue;
                        bool item4 = objTemp.IncludeEquipmentShellValue;
                        res0 = (item3 ? 1 : 0) - (item4 ? 1 : 0);
                        if (res0 < 0)
                        {
                            return res0;
                        }
                        else
                        {
                            if (res0 > 0)
                            {
                                return res0;
                            }
                            else
                            {
                                return HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.CarbonFootprintOptValue,
                                    objTemp.CarbonFootprintOptValue);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Explicit-comparer twin of CompareGovernanceOptionsChained. When the four leading fields tie
    /// it continues with CompareGovernanceOptionsWith, so the same comp is used throughout.
    /// </summary>
    internal static int CompareGovernanceOptionsChainedWith(IComparer comp, DppGovernanceOptions @this, DppGovernanceOptions objTemp, int n, Unit unitVar = null)
    {
        if (n > 0)
        {
            return n;
        }
        int num = HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ManufacturerPartIdOptValue, objTemp.ManufacturerPartIdOptValue);
        if (num < 0)
        {
            return num;
        }
        else if (num > 0)
        {
            return num;
        }
        else
        {
            int num2 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.CustomerPartIdOptValue, objTemp.CustomerPartIdOptValue);
            if (num2 < 0)
            {
                return num2;
            }
            else if (num2 > 0)
            {
                return num2;
            }
            else
            {
                int num3 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.DelegatedServiceProviderIdOptValue, objTemp.DelegatedServiceProviderIdOptValue);
                if (num3 < 0)
                {
                    return num3;
                }
                else if (num3 > 0)
                {
                    return num3;
                }
                else
                {
                    int num4 = string.CompareOrdinal(@this.AccessPolicyModeValue, objTemp.AccessPolicyModeValue);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    else
                    {
                        if (num4 > 0)
                        {
                            return num4;
                        }
                        else
                        {
                            return CompareGovernanceOptionsWith(comp, @this, objTemp, null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mixes twelve governance fields, from CarbonFootprintOptValue back to ManufacturerNameValue,
    /// with the same shift-and-add step as HashFootprintOptions. The boolean contributes 1 or 0,
    /// null strings contribute 0, and the BPN list is hashed with the caller's comparer.
    /// </summary>
    internal static int HashGovernanceOptions(IEqualityComparer comp, DppGovernanceOptions @this, Unit unitVar = null)
    {
        int res = 0;
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.CarbonFootprintOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + ((@this.IncludeEquipmentShellValue ? 1 : 0) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ProductTokenFilterOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (((@this.IdentificationLinkBaseUrlValue) != null ? ((@this.IdentificationLinkBaseUrlValue).GetHashCode()) : 0) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (@this.AllowedReadBpnsValue.GetHashCode(comp) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (((@this.AccessPolicyModeValue) != null ? ((@this.AccessPolicyModeValue).GetHashCode()) : 0) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.DelegatedServiceProviderIdOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.CustomerPartIdOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ManufacturerPartIdOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.BpnFacilityOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.BpnManufacturerOptValue) + ((res << 6) + (res >> 2)));
        res = (-1640531527) + (((@this.ManufacturerNameValue) != null ? ((@this.ManufacturerNameValue).GetHashCode()) : 0) + ((res << 6) + (res >> 2)));
        return res;
    }

    /// <summary>
    /// Equality under the caller's comparer, checked from CustomerPartIdOptValue through
    /// CarbonFootprintOptValue and stopping at the first mismatch. The BPN lists are compared
    /// element by element with comp, while AccessPolicyModeValue and the link URL use ordinal
    /// string.Equals.
    /// </summary>
    internal static bool EqualGovernanceOptionsWith(DppGovernanceOptions @this, DppGovernanceOptions obj, IEqualityComparer comp,
        Unit unitVar = null)
    {
        if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.CustomerPartIdOptValue, obj.CustomerPartIdOptValue))
        {
            if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.DelegatedServiceProviderIdOptValue, obj.DelegatedServiceProviderIdOptValue))
            {
                if (string.Equals(@this.AccessPolicyModeValue, obj.AccessPolicyModeValue))
                {
                    FSharpList<string> list = @this.AllowedReadBpnsValue;
                    FSharpList<string> list2 = obj.AllowedReadBpnsValue;
                    if (list.Equals(list2, comp))
                    {
                        if (string.Equals(@this.IdentificationLinkBaseUrlValue, obj.IdentificationLinkBaseUrlValue))
                        {
                            if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ProductTokenFilterOptValue, obj.ProductTokenFilterOptValue))
                            {
                                if (@this.IncludeEquipmentShellValue == obj.IncludeEquipmentShellValue)
                                {
                                    return HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.CarbonFootprintOptValue,
                                        obj.CarbonFootprintOptValue);
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// ER-semantics equality over BpnFacilityOptValue, the three id options, the access policy
    /// mode, the BPN list, the link URL, the product filter, the equipment flag and the footprint
    /// option, returning false at the first difference.
    /// </summary>
    internal static bool EqualGovernanceOptions(DppGovernanceOptions @this, DppGovernanceOptions obj, Unit unitVar = null)
    {
        if (HashCompare.GenericEqualityERIntrinsic(@this.BpnFacilityOptValue, obj.BpnFacilityOptValue))
        {
            if (HashCompare.GenericEqualityERIntrinsic(@this.ManufacturerPartIdOptValue, obj.ManufacturerPartIdOptValue))
            {
                if (HashCompare.GenericEqualityERIntrinsic(@this.CustomerPartIdOptValue, obj.CustomerPartIdOptValue))
                {
                    if (HashCompare.GenericEqualityERIntrinsic(@this.DelegatedServiceProviderIdOptValue, obj.DelegatedServiceProviderIdOptValue))
                    {
                        if (string.Equals(@this.AccessPolicyModeValue, obj.AccessPolicyModeValue))
                        {
                            if (HashCompare.GenericEqualityERIntrinsic(@this.AllowedReadBpnsValue, obj.AllowedReadBpnsValue))
                            {
                                if (string.Equals(@this.IdentificationLinkBaseUrlValue, obj.IdentificationLinkBaseUrlValue))
                                {
                                    if (HashCompare.GenericEqualityERIntrinsic(@this.ProductTokenFilterOptValue, obj.ProductTokenFilterOptValue))
                                    {
                                        if (@this.IncludeEquipmentShellValue == obj.IncludeEquipmentShellValue)
                                        {
                                            return HashCompare.GenericEqualityERIntrinsic(@this.CarbonFootprintOptValue, obj.CarbonFootprintOptValue);
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Forwards to AasRepositoryHelpers.ConceptSpecCatalog.Utf8NoBom, so code here and that catalog
    /// read the same encoding object.
    /// </summary>
    internal static UTF8Encoding utf8NoBom
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        get
        {
            return AasRepositoryHelpers.ConceptSpecCatalog.Utf8NoBom;
        }
    }

    /// <summary>
    /// The culture that fmtDouble, fmtInt and fmtIsoSeconds pass to ToString, forwarded from the
    /// catalog so that all three format the same way.
    /// </summary>
    internal static CultureInfo InvariantCulture
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        get
        {
            return AasRepositoryHelpers.ConceptSpecCatalog.InvariantCulture;
        }
    }

    /// <summary>
    /// Turns a double into text with InvariantCulture. NaN and both infinities become "0". Other
    /// values are rounded to six decimals and printed with up to 15 significant digits. For example
    /// 2.123456789 becomes "2.123457", and 0.1 + 0.2 prints as "0.3" because the rounding removes
    /// the trailing binary error.
    /// </summary>
    internal static string fmtDouble(double v)
    {
        if (double.IsNaN(v) || double.IsInfinity(v))
        {
            return "0";
        }
        else
        {
            // Math.Round without a mode rounds exact midpoints to even, though few binary doubles
            // land exactly on a six-decimal midpoint.
            double item = Math.Round(v, 6);
            return item.ToString("G15", InvariantCulture);
        }
    }

    /// <summary>
    /// Formats through InvariantCulture rather than the thread's current culture.
    /// </summary>
    internal static string fmtInt(int v)
    {
        return v.ToString(InvariantCulture);
    }

    /// <summary>
    /// Builds a duration string of the form PT&lt;seconds&gt;S. Milliseconds are divided by 1000,
    /// rounded to three decimals and floored at 0.001, then printed with at most three decimals and
    /// no trailing zeros. For example 1500 ms gives "PT1.5S", 2000 gives "PT2S", and 0, 0.4 or any
    /// negative input gives "PT0.001S".
    /// </summary>
    internal static string fmtIsoSeconds(double ms)
    {
        double item = Math.Max(0.001, Math.Round(ms / 1000, 3));
        // PT…S is the ISO 8601 duration form with only a seconds component.
        return PrintfModule.PrintFormatToStringThen(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("PT%sS")).Invoke(
            item.ToString("0.###", InvariantCulture));
    }

    /// <summary>
    /// Throws on the first repeated identity in ids. Values are compared with
    /// StringComparer.Ordinal, so case and exact code units matter, and an empty list passes. The
    /// error code goes into ArgumentException's ParamName, and the message names kind and the
    /// repeated value.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static void requireUniqueIdentities(string kind, FSharpList<string> ids)
    {
        HashSet<string> hashSet = new HashSet<string>(StringComparer.Ordinal);
        // Walks the F# list cell by cell. The empty list's TailOrNull is null, so the loop stops
        // after the last element without treating the terminator as a value.
        for (FSharpList<string> fSharpList = ids; fSharpList.TailOrNull != null; fSharpList = fSharpList.TailOrNull)
        {
            string headOrDefault = fSharpList.HeadOrDefault;
            // For ids [a; b; a], the third element fails Add and throws.
            if (!hashSet.Add(headOrDefault))
            {
                string message = FSharpFunc<string, string>.InvokeFast(
                    PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string,
                            Tuple<string, string>>("Duplicate %s identity '%s'.")), kind, headOrDefault);
                throw new ArgumentException(message, "DPP-E422_DUPLICATE_IDENTITY");
            }
        }
    }

    /// <summary>
    /// Adds key → target to an immutable alias map and returns the new map, which the caller must
    /// keep. Re-adding a key with an equal pair (both strings compared ordinally) returns the map
    /// unchanged. A key already bound to a different pair throws, because Map.Add would otherwise
    /// overwrite the earlier binding silently.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 2 })]
    internal static FSharpMap<string, Tuple<string, string>> addIdentityAlias(FSharpMap<string, Tuple<string, string>> aliases, string key,
        Tuple<string, string> target)
    {
        FSharpOption<Tuple<string, string>> fSharpOption = MapModule.TryFind<string, Tuple<string, string>>(key, aliases);
        // An F# option None is represented as null, which here means the key is not yet mapped.
        if (fSharpOption == null)
        {
            return aliases.Add(key, target);
        }

        Tuple<string, string> value = fSharpOption.Value;
        if (string.Equals(value.Item1, target.Item1) && string.Equals(value.Item2, target.Item2))
        {
            return aliases;
        }

        string text = PrintfModule.PrintFormatToStringThen(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                "Component identity '%s' resolves to more than one product passport.")).Invoke(key);
        throw new ArgumentException(text, "DPP-E422_AMBIGUOUS_COMPONENT_IDENTITY");
    }

    /// <summary>
    /// Turns arbitrary text into an idShort-style token. Surrounding whitespace is trimmed, and
    /// every character other than an ASCII letter, digit or '_' becomes '_'. Leading and trailing
    /// underscores are then stripped, an empty result becomes "Item", and a result starting with a
    /// digit gets the prefix "N_". Runs of replaced characters are not collapsed. For example " 12
    /// kg/m " becomes "N_12_kg_m", and "---" becomes "Item". raw must not be null;
    /// sanitizeIdShortPart guards that.
    /// </summary>
    internal static string SanitizeIdShortChars(string raw, Unit unitVar = null)
    {
        StringBuilder stringBuilder = new StringBuilder();
        string text = raw.Trim();
        int num = 0;
        int num2 = text.Length - 1;
        // A string that is empty after trimming skips the loop and leaves the builder empty.
        if (num2 >= num)
        {
            while (true)
            {
                char c = text[num];
                // The ranges are ASCII only, so letters such as 'é' or 'ß' are replaced as well.
                if ((c >= 'a' && c <= 'z') || (c >= 'A') && c <= 'Z' || (c >= '0') && c <= '9' || (c == '_'))
                {
                    stringBuilder.Append(c);
                }
                else
                {
                    stringBuilder.Append('_');
                }

                if (num == num2)
                {
                    break;
                }

                num++;
            }
        }

        // This trim also removes underscores that were in the input, so "_x_" yields "x".
        text = stringBuilder.ToString().Trim('_');
        if (string.Equals(text, ""))
        {
            return "Item";
        }
        else
        {
            // After replacement only ASCII characters remain, so this test matches just '0' to
            // '9'.
            if (char.IsDigit(text[0]))
            {
                return "N_" + text;
            }

            return text;
        }
    }

    /// <summary>
    /// Null, empty and whitespace-only input map straight to "Item". Whitespace would reach the
    /// same result through SanitizeIdShortChars, and this check keeps null away from its Trim call.
    /// </summary>
    internal static string sanitizeIdShortPart(string raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return "Item";
        }
        else
        {
            return SanitizeIdShortChars(raw);
        }
    }

    /// <summary>
    /// Catalogue entry keyed by a semantic identifier, with no IsCaseOf references.
    /// </summary>
    internal static Tuple<TKey, ConceptSpec> DeclareConceptSpec<TKey>(TKey key, string idShort,
        Tuple<string, string, string> names, Tuple<string, string, string> definitions,
        FSharpOption<string> dataTypeOpt, FSharpOption<Tuple<string, string>> unitOpt)
    {
        // With TKey as string, the returned pair has the element type of dppConceptSpecs.
        return Tuple.Create(key, new ConceptSpec(idShort, names, definitions, dataTypeOpt, unitOpt, FSharpList<string>.Empty));
    }

    /// <summary>
    /// The concept catalogue as a list of key and ConceptSpec pairs, forwarded from
    /// AasRepositoryHelpers.ConceptSpecCatalog.ConceptSpecs.
    /// </summary>
    internal static FSharpList<Tuple<string, ConceptSpec>> dppConceptSpecs
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        get
        {
            return AasRepositoryHelpers.ConceptSpecCatalog.ConceptSpecs;
        }
    }
}
}
