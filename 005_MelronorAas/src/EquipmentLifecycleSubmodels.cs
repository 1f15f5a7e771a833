/*
 * Provides field-by-field ordering, equality and hashing for maintenance step, interval and
 * options records, plus small text helpers and read-through accessors to a shared concept catalog.
 * Interval ordering runs as a chain. CompareIntervalInputs orders by identifier, titles and type,
 * then passes ties to CompareIntervalRest for the interval value, unit and safety notices. That
 * method in turn passes to CompareIntervalTail for qualification, technician count, steps and
 * spare parts, and the With variants follow the same chain with a caller-supplied comparer. Hashes
 * fold each field into one running integer with a shift-and-add mix, and the formatting helpers
 * use the invariant culture so output does not depend on the machine's locale.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using static Melronor.Aas.AasxSemantics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
  /// <summary>
  /// Hashes a maintenance step by folding estimatedMinutes, lotoRequired, targetWorkIdOpt and the
  /// two description and two title strings into one value. Each fold computes constant + fieldHash
  /// + (hash &lt;&lt; 6) + (hash &gt;&gt; 2), so both the field values and the order of folding
  /// shape the result. The double and the option are hashed through the supplied comparer.
  /// </summary>
  internal static int HashStepInput(global::System.Collections.IEqualityComparer comp, global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput @this, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    int hash = 0;
    // Starting from 0, this first fold reduces to the constant plus the hash of estimatedMinutes,
    // since both shifts of 0 are 0.
    hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.estimatedMinutes) + ((hash << 6) + (hash >> 2)));
    // lotoRequired contributes 1 for true and 0 for false.
    hash = -1640531527 + ((@this.lotoRequired ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.targetWorkIdOpt) + ((hash << 6) + (hash >> 2)));
    int seed1 = -1640531527;
    string str = @this.descriptionKo;
    // A null string contributes 0 instead of throwing; every string fold in this file uses the
    // same guard.
    int strHash1 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed1 + (strHash1 + ((hash << 6) + (hash >> 2)));
    int seed2 = -1640531527;
    str = @this.descriptionEn;
    int strHash2 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed2 + (strHash2 + ((hash << 6) + (hash >> 2)));
    int seed3 = -1640531527;
    str = @this.titleKo;
    int strHash3 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed3 + (strHash3 + ((hash << 6) + (hash >> 2)));
    int seed4 = -1640531527;
    str = @this.titleEn;
    int strHash4 = str == null ? 0 : ((object) str).GetHashCode();
    return seed4 + (strHash4 + ((hash << 6) + (hash >> 2)));
  }

  /// <summary>
  /// Last stage of the default interval ordering. A positive n, the notice result from
  /// CompareIntervalRest, is returned as is; otherwise it orders by qualification, required
  /// technician count, the step list and finally the spare-part list. CompareIntervalRest returns
  /// negative results itself, so n arriving from there is zero or positive.
  /// </summary>
  internal static int CompareIntervalTail(
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput obj,
    int n,
    Unit unitVar)
  {
    // A positive n already decides the order, so no later field is read.
    if (n > 0)
      return n;
    // CompareOrdinal compares UTF-16 code units, so the order does not depend on culture; for
    // example "B" (66) sorts before "a" (97).
    int qualificationOrder = string.CompareOrdinal(@this.qualification, obj.qualification);
    if (qualificationOrder < 0)
      return qualificationOrder;
    if (qualificationOrder > 0)
      return qualificationOrder;
    int count1 = @this.requiredTechnicianCount;
    int count2 = obj.requiredTechnicianCount;
    // Taking greater minus less yields exactly -1, 0 or 1, e.g. 5 against 3 gives 1 - 0 = 1,
    // without the overflow that count1 - count2 could hit at the ends of the int range.
    int greater = count1 > count2 ? 1 : 0;
    int less = count1 < count2 ? 1 : 0;
    int countOrder = greater - less;
    if (countOrder < 0)
      return countOrder;
    if (countOrder > 0)
      return countOrder;
    // Step lists are compared element by element with F#'s generic comparer; the first differing
    // step decides, and a list that is a prefix of the other sorts first.
    System.Collections.IComparer stepsComparer = LanguagePrimitives.GenericComparer;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps1 = @this.steps;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps2 = obj.steps;
    int stepsOrder = steps1.CompareTo(steps2, stepsComparer);
    if (stepsOrder < 0)
      return stepsOrder;
    if (stepsOrder > 0)
      return stepsOrder;
    System.Collections.IComparer partsComparer = LanguagePrimitives.GenericComparer;
    // Spare parts are (string, string, int) tuples, compared component by component in order.
    FSharpList<Tuple<string, string, int>> parts1 = @this.spareParts;
    FSharpList<Tuple<string, string, int>> parts2 = obj.spareParts;
    return parts1.CompareTo(parts2, partsComparer);
  }

  /// <summary>
  /// Middle stage of the default ordering, reached when identifier, titles and type tie. It orders
  /// by intervalValue, then intervalUnit, safetyNoticeEn and safetyNoticeKo, and passes the final
  /// notice result to CompareIntervalTail unless that result is negative.
  /// </summary>
  internal static int CompareIntervalRest(
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput obj,
    Unit unitVar)
  {
    System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
    double value1 = @this.intervalValue;
    double value2 = obj.intervalValue;
    int valueOrder;
    // The three direct tests cover every pair of ordinary numbers; only when at least one value is
    // NaN do all three fail, leaving the generic comparer to decide.
    if (value1 < value2)
      valueOrder = -1;
    else if (value1 > value2)
      valueOrder = 1;
    else if (value1 == value2)
    {
      valueOrder = 0;
    }
    else
    {
      valueOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, value1, value2);
    }
    if (valueOrder < 0)
      return valueOrder;
    if (valueOrder > 0)
      return valueOrder;
    string unit1 = @this.intervalUnit;
    string unit2 = obj.intervalUnit;
    int unitOrder = string.CompareOrdinal(unit1, unit2);
    if (unitOrder < 0)
      return unitOrder;
    if (unitOrder > 0)
      return unitOrder;
    string noticeEn1 = @this.safetyNoticeEn;
    string noticeEn2 = obj.safetyNoticeEn;
    int noticeEnOrder = string.CompareOrdinal(noticeEn1, noticeEn2);
    if (noticeEnOrder < 0)
      return noticeEnOrder;
    if (noticeEnOrder > 0)
      return noticeEnOrder;
    string noticeKo1 = @this.safetyNoticeKo;
    string noticeKo2 = obj.safetyNoticeKo;
    int noticeKoOrder = string.CompareOrdinal(noticeKo1, noticeKo2);
    // A negative notice order is returned here, while zero or positive goes on as n; because
    // CompareIntervalTail returns a positive n unchanged, the tail fields are compared only on a
    // full tie.
    return noticeKoOrder < 0 ? noticeKoOrder : global::Melronor.Aas.EquipmentLifecycleSubmodels.CompareIntervalTail(@this, obj, noticeKoOrder, null);
  }

  internal static int CompareIntervalInputs(
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput obj,
    Unit unitVar)
  {
    if (obj == null)
      return 1;
    string id1 = @this.maintenanceId;
    string id2 = obj.maintenanceId;
    int idOrder = string.CompareOrdinal(id1, id2);
    if (idOrder < 0)
      return idOrder;
    if (idOrder > 0)
      return idOrder;
    string titleEn1 = @this.titleEn;
    string titleEn2 = obj.titleEn;
    int titleEnOrder = string.CompareOrdinal(titleEn1, titleEn2);
    if (titleEnOrder < 0)
      return titleEnOrder;
    if (titleEnOrder > 0)
      return titleEnOrder;
    string titleKo1 = @this.titleKo;
    string titleKo2 = obj.titleKo;
    int titleKoOrder = string.CompareOrdinal(titleKo1, titleKo2);
    if (titleKoOrder < 0)
      return titleKoOrder;
    if (titleKoOrder > 0)
      return titleKoOrder;
    string type1 = @this.maintenanceType;
    string type2 = obj.maintenanceType;
    int typeOrder = string.CompareOrdinal(type1, type2);
    return typeOrder != 0 ? typeOrder : global::Melronor.Aas.EquipmentLifecycleSubmodels.CompareIntervalRest(@this, obj, null);
  }

  /// <summary>
  /// Same tail ordering as CompareIntervalTail, except that the step and spare-part lists are
  /// compared with the supplied comp instead of the generic comparer.
  /// </summary>
  internal static int CompareIntervalTailWith(
    System.Collections.IComparer comp,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput objTemp,
    int n,
    Unit unitVar)
  {
    if (n > 0)
      return n;
    int qualificationOrder = string.CompareOrdinal(@this.qualification, objTemp.qualification);
    if (qualificationOrder < 0)
      return qualificationOrder;
    if (qualificationOrder > 0)
      return qualificationOrder;
    int count1 = @this.requiredTechnicianCount;
    int count2 = objTemp.requiredTechnicianCount;
    int greater = count1 > count2 ? 1 : 0;
    int less = count1 < count2 ? 1 : 0;
    int countOrder = greater - less;
    if (countOrder < 0)
      return countOrder;
    if (countOrder > 0)
      return countOrder;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps1 = @this.steps;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps2 = objTemp.steps;
    // Passing comp down means each step inside the lists is compared with the same comparer as the
    // outer call.
    int stepsOrder = steps1.CompareTo(steps2, comp);
    if (stepsOrder < 0)
      return stepsOrder;
    if (stepsOrder > 0)
      return stepsOrder;
    FSharpList<Tuple<string, string, int>> parts1 = @this.spareParts;
    FSharpList<Tuple<string, string, int>> parts2 = objTemp.spareParts;
    return parts1.CompareTo(parts2, comp);
  }

  /// <summary>
  /// Same as CompareIntervalRest, except that a NaN interval value is ordered by the supplied comp,
  /// and ties go on to CompareIntervalTailWith.
  /// </summary>
  internal static int CompareIntervalRestWith(
    System.Collections.IComparer comp,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput objTemp,
    Unit unitVar)
  {
    double value1 = @this.intervalValue;
    double value2 = objTemp.intervalValue;
    int valueOrder;
    if (value1 < value2)
      valueOrder = -1;
    else if (value1 > value2)
      valueOrder = 1;
    else if (value1 == value2)
    {
      valueOrder = 0;
    }
    else
    {
      // Reached only when value1 or value2 is NaN, e.g. NaN against 2.0; the result then depends
      // on how comp orders NaN.
      valueOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, value1, value2);
    }
    if (valueOrder < 0)
      return valueOrder;
    if (valueOrder > 0)
      return valueOrder;
    string unit1 = @this.intervalUnit;
    string unit2 = objTemp.intervalUnit;
    int unitOrder = string.CompareOrdinal(unit1, unit2);
    if (unitOrder < 0)
      return unitOrder;
    if (unitOrder > 0)
      return unitOrder;
    string noticeEn1 = @this.safetyNoticeEn;
    string noticeEn2 = objTemp.safetyNoticeEn;
    int noticeEnOrder = string.CompareOrdinal(noticeEn1, noticeEn2);
    if (noticeEnOrder < 0)
      return noticeEnOrder;
    if (noticeEnOrder > 0)
      return noticeEnOrder;
    string noticeKo1 = @this.safetyNoticeKo;
    string noticeKo2 = objTemp.safetyNoticeKo;
    int noticeKoOrder = string.CompareOrdinal(noticeKo1, noticeKo2);
    return noticeKoOrder < 0 ? noticeKoOrder : global::Melronor.Aas.EquipmentLifecycleSubmodels.CompareIntervalTailWith(comp, @this, objTemp, noticeKoOrder, null);
  }

  /// <summary>
  /// Comparer-aware entry point: obj is only tested for null, while every field is read from
  /// objTemp. Ties after maintenanceType go to CompareIntervalRestWith with the same comp.
  /// </summary>
  internal static int CompareIntervalInputsWith(
    System.Collections.IComparer comp,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput @this,
    object obj,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput objTemp,
    Unit unitVar)
  {
    if (obj == null)
      return 1;
    string id1 = @this.maintenanceId;
    string id2 = objTemp.maintenanceId;
    int idOrder = string.CompareOrdinal(id1, id2);
    if (idOrder < 0)
      return idOrder;
    if (idOrder > 0)
      return idOrder;
    string titleEn1 = @this.titleEn;
    string titleEn2 = objTemp.titleEn;
    int titleEnOrder = string.CompareOrdinal(titleEn1, titleEn2);
    if (titleEnOrder < 0)
      return titleEnOrder;
    if (titleEnOrder > 0)
      return titleEnOrder;
    string titleKo1 = @this.titleKo;
    string titleKo2 = objTemp.titleKo;
    int titleKoOrder = string.CompareOrdinal(titleKo1, titleKo2);
    if (titleKoOrder < 0)
      return titleKoOrder;
    if (titleKoOrder > 0)
      return titleKoOrder;
    string type1 = @this.maintenanceType;
    string type2 = objTemp.maintenanceType;
    int typeOrder = string.CompareOrdinal(type1, type2);
    return typeOrder != 0 ? typeOrder : global::Melronor.Aas.EquipmentLifecycleSubmodels.CompareIntervalRestWith(comp, @this, objTemp, null);
  }

  /// <summary>
  /// Hashes an interval record with the same shift-and-add mix as HashStepInput. It folds
  /// spareParts, steps, requiredTechnicianCount, qualification, both safety notices, intervalUnit,
  /// intervalValue, maintenanceType, both titles and maintenanceId, in that order. Both lists are
  /// hashed with the supplied comparer.
  /// </summary>
  internal static int HashIntervalInput(global::System.Collections.IEqualityComparer comp, global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput @this, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    int hash = 0;
    // Starting from 0, this first fold equals the constant plus the hash of the spare-part list.
    hash = -1640531527 + (@this.spareParts.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.steps.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.requiredTechnicianCount + ((hash << 6) + (hash >> 2)));
    int seed1 = -1640531527;
    string str = @this.qualification;
    int strHash1 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed1 + (strHash1 + ((hash << 6) + (hash >> 2)));
    int seed2 = -1640531527;
    str = @this.safetyNoticeKo;
    int strHash2 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed2 + (strHash2 + ((hash << 6) + (hash >> 2)));
    int seed3 = -1640531527;
    str = @this.safetyNoticeEn;
    int strHash3 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed3 + (strHash3 + ((hash << 6) + (hash >> 2)));
    int seed4 = -1640531527;
    str = @this.intervalUnit;
    int strHash4 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed4 + (strHash4 + ((hash << 6) + (hash >> 2)));
    // The double goes through comp rather than double.GetHashCode, so its hash follows the
    // comparer's rules.
    hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.intervalValue) + ((hash << 6) + (hash >> 2)));
    int seed5 = -1640531527;
    str = @this.maintenanceType;
    int strHash5 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed5 + (strHash5 + ((hash << 6) + (hash >> 2)));
    int seed6 = -1640531527;
    str = @this.titleKo;
    int strHash6 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed6 + (strHash6 + ((hash << 6) + (hash >> 2)));
    int seed7 = -1640531527;
    str = @this.titleEn;
    int strHash7 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed7 + (strHash7 + ((hash << 6) + (hash >> 2)));
    int seed8 = -1640531527;
    str = @this.maintenanceId;
    int strHash8 = str == null ? 0 : ((object) str).GetHashCode();
    return seed8 + (strHash8 + ((hash << 6) + (hash >> 2)));
  }

  /// <summary>
  /// Checks intervalValue, intervalUnit, both safety notices, qualification,
  /// requiredTechnicianCount, steps and spareParts, stopping at the first difference, with both
  /// lists compared through comp. It does not read maintenanceId, the titles or maintenanceType.
  /// </summary>
  internal static bool EqualsIntervalInputWith(
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput obj,
    IEqualityComparer comp,
    Unit unitVar)
  {
    // Plain != on doubles means a NaN intervalValue never equals anything, not even another NaN,
    // unlike in EqualsIntervalInput.
    if (@this.intervalValue != obj.intervalValue)
      return false;
    string unit1 = @this.intervalUnit;
    string unit2 = obj.intervalUnit;
    // string.Equals is ordinal and counts two nulls as equal.
    if (!string.Equals(unit1, unit2))
      return false;
    string noticeEn1 = @this.safetyNoticeEn;
    string noticeEn2 = obj.safetyNoticeEn;
    if (!string.Equals(noticeEn1, noticeEn2))
      return false;
    string noticeKo1 = @this.safetyNoticeKo;
    string noticeKo2 = obj.safetyNoticeKo;
    if (!string.Equals(noticeKo1, noticeKo2))
      return false;
    string qualification1 = @this.qualification;
    string qualification2 = obj.qualification;
    if (!string.Equals(qualification1, qualification2))
      return false;
    int count1 = @this.requiredTechnicianCount;
    int count2 = obj.requiredTechnicianCount;
    if (count1 != count2)
      return false;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps1 = @this.steps;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps2 = obj.steps;
    if (!steps1.Equals(steps2, comp))
      return false;
    FSharpList<Tuple<string, string, int>> parts1 = @this.spareParts;
    FSharpList<Tuple<string, string, int>> parts2 = obj.spareParts;
    return parts1.Equals(parts2, comp);
  }

  /// <summary>
  /// Default equality over the same fields as EqualsIntervalInputWith. Here NaN interval values
  /// count as equal to each other, and both lists use F#'s generic equality.
  /// </summary>
  internal static bool EqualsIntervalInput(
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput obj,
    Unit unitVar)
  {
    double value1 = @this.intervalValue;
    double value2 = obj.intervalValue;
    int valuesEqual;
    // value1 != value1 holds only for NaN, and the pair then counts as equal only if value2 is NaN
    // too; NaN against NaN gives 1, NaN against 1.0 gives 0.
    if (value1 == value2)
      valuesEqual = 1;
    else if (value1 != value1)
      valuesEqual = !(value2 == value2) ? 1 : 0;
    else
      valuesEqual = 0;
    if (valuesEqual == 0)
      return false;
    string unit1 = @this.intervalUnit;
    string unit2 = obj.intervalUnit;
    if (!string.Equals(unit1, unit2))
      return false;
    string noticeEn1 = @this.safetyNoticeEn;
    string noticeEn2 = obj.safetyNoticeEn;
    if (!string.Equals(noticeEn1, noticeEn2))
      return false;
    string noticeKo1 = @this.safetyNoticeKo;
    string noticeKo2 = obj.safetyNoticeKo;
    if (!string.Equals(noticeKo1, noticeKo2))
      return false;
    string qualification1 = @this.qualification;
    string qualification2 = obj.qualification;
    if (!string.Equals(qualification1, qualification2))
      return false;
    int count1 = @this.requiredTechnicianCount;
    int count2 = obj.requiredTechnicianCount;
    if (count1 != count2)
      return false;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps1 = @this.steps;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput> steps2 = obj.steps;
    // Both list checks use generic equality with the same NaN-equals-NaN rule, and && skips
    // spareParts once the steps differ.
    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceStepInput>>(steps1, steps2) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, int>>>(@this.spareParts, obj.spareParts);
  }

  /// <summary>
  /// Tail of the default options ordering: a positive n is returned unchanged. Zero or negative n
  /// falls through to technicianQualification, requiredTechnicianCount, includeModelDerivedSteps
  /// and the customIntervals list, compared in turn.
  /// </summary>
  internal static int CompareMaintenanceOptions(
    global::Melronor.Aas.EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions obj,
    int n,
    Unit unitVar)
  {
    if (n > 0)
      return n;
    int qualificationOrder = string.CompareOrdinal(@this.technicianQualification, obj.technicianQualification);
    if (qualificationOrder < 0)
      return qualificationOrder;
    if (qualificationOrder > 0)
      return qualificationOrder;
    int count1 = @this.requiredTechnicianCount;
    int count2 = obj.requiredTechnicianCount;
    int greater = count1 > count2 ? 1 : 0;
    int less = count1 < count2 ? 1 : 0;
    int countOrder = greater - less;
    if (countOrder < 0)
      return countOrder;
    if (countOrder > 0)
      return countOrder;
    // Booleans map to 1 and 0, so false sorts before true, and the difference is always -1, 0 or
    // 1.
    int include1 = @this.includeModelDerivedSteps ? 1 : 0;
    int include2 = obj.includeModelDerivedSteps ? 1 : 0;
    int includeOrder = include1 - include2;
    if (includeOrder < 0)
      return includeOrder;
    if (includeOrder > 0)
      return includeOrder;
    // The custom intervals are compared element by element through the generic comparer, with a
    // shorter prefix sorting first.
    System.Collections.IComparer intervalsComparer = LanguagePrimitives.GenericComparer;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput> intervals1 = @this.customIntervals;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput> intervals2 = obj.customIntervals;
    return intervals1.CompareTo(intervals2, intervalsComparer);
  }

  /// <summary>
  /// Comparer-aware options ordering: defaultIntervalHours first, then technicianQualification,
  /// requiredTechnicianCount, includeModelDerivedSteps and the customIntervals list. The list is
  /// compared with comp, so nested interval records use it too.
  /// </summary>
  internal static int CompareMaintenanceOptionsWith(
    System.Collections.IComparer comp,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions objTemp,
    Unit unitVar)
  {
    int hours1 = @this.defaultIntervalHours;
    int hours2 = objTemp.defaultIntervalHours;
    int hoursGreater = hours1 > hours2 ? 1 : 0;
    int hoursLess = hours1 < hours2 ? 1 : 0;
    int hoursOrder = hoursGreater - hoursLess;
    if (hoursOrder < 0)
      return hoursOrder;
    if (hoursOrder > 0)
      return hoursOrder;
    string qualification1 = @this.technicianQualification;
    string qualification2 = objTemp.technicianQualification;
    int qualificationOrder = string.CompareOrdinal(qualification1, qualification2);
    if (qualificationOrder < 0)
      return qualificationOrder;
    if (qualificationOrder > 0)
      return qualificationOrder;
    int count1 = @this.requiredTechnicianCount;
    int count2 = objTemp.requiredTechnicianCount;
    int countGreater = count1 > count2 ? 1 : 0;
    int countLess = count1 < count2 ? 1 : 0;
    int countOrder = countGreater - countLess;
    if (countOrder < 0)
      return countOrder;
    if (countOrder > 0)
      return countOrder;
    bool include1 = @this.includeModelDerivedSteps;
    bool include2 = objTemp.includeModelDerivedSteps;
    int includeValue1 = include1 ? 1 : 0;
    int includeValue2 = include2 ? 1 : 0;
    int includeOrder = includeValue1 - includeValue2;
    if (includeOrder < 0)
      return includeOrder;
    if (includeOrder > 0)
      return includeOrder;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput> intervals1 = @this.customIntervals;
    FSharpList<global::Melronor.Aas.EquipmentLifecycleSubmodels.CustomMaintenanceIntervalInput> intervals2 = objTemp.customIntervals;
    return intervals1.CompareTo(intervals2, comp);
  }

  /// <summary>
  /// Folds customIntervals, includeModelDerivedSteps, requiredTechnicianCount,
  /// technicianQualification, defaultIntervalHours, defaultIntervalCycles and organizationName into
  /// one hash. The interval list is hashed with comp, and int fields add their raw value.
  /// </summary>
  internal static int HashMaintenanceOptions(global::System.Collections.IEqualityComparer comp, global::Melronor.Aas.EquipmentLifecycleSubmodels.MaintenanceInstructionsOptions @this, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    int hash = 0;
    hash = -1640531527 + (@this.customIntervals.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + ((@this.includeModelDerivedSteps ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.requiredTechnicianCount + ((hash << 6) + (hash >> 2)));
    int seed1 = -1640531527;
    string str = @this.technicianQualification;
    int strHash1 = str == null ? 0 : ((object) str).GetHashCode();
    hash = seed1 + (strHash1 + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.defaultIntervalHours + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (@this.defaultIntervalCycles + ((hash << 6) + (hash >> 2)));
    int seed2 = -1640531527;
    str = @this.organizationName;
    int strHash2 = str == null ? 0 : ((object) str).GetHashCode();
    return seed2 + (strHash2 + ((hash << 6) + (hash >> 2)));
  }

  /// <summary>
  /// Returns true when Enabled matches, Lower, Upper and Step are each equal with NaN counted equal
  /// to NaN, and Label matches ordinally; checks stop at the first mismatch.
  /// </summary>
  internal static bool EqualsPredictiveOptions(
    global::Melronor.Aas.EquipmentLifecycleSubmodels.PredictiveMaintenanceOptions @this,
    global::Melronor.Aas.EquipmentLifecycleSubmodels.PredictiveMaintenanceOptions obj,
    Unit unitVar)
  {
    if (@this.Enabled != obj.Enabled)
      return false;
    double lower1 = @this.Lower;
    double lower2 = obj.Lower;
    int lowerEqual;
    if (lower1 == lower2)
      lowerEqual = 1;
    else if (lower1 != lower1)
      lowerEqual = !(lower2 == lower2) ? 1 : 0;
    else
      lowerEqual = 0;
    if (lowerEqual == 0)
      return false;
    double upper1 = @this.Upper;
    double upper2 = obj.Upper;
    int upperEqual;
    if (upper1 == upper2)
      upperEqual = 1;
    else if (upper1 != upper1)
      upperEqual = !(upper2 == upper2) ? 1 : 0;
    else
      upperEqual = 0;
    if (upperEqual == 0)
      return false;
    double step1 = @this.Step;
    double step2 = obj.Step;
    int stepEqual;
    if (step1 == step2)
      stepEqual = 1;
    else if (step1 != step1)
      stepEqual = !(step2 == step2) ? 1 : 0;
    else
      stepEqual = 0;
    if (stepEqual == 0)
      return false;
    string label1 = @this.Label;
    string label2 = obj.Label;
    return string.Equals(label1, label2);
  }

  /// <summary>
  /// UTF-8 encoding without a byte-order mark, exposed from ConceptCatalog.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static System.Text.UTF8Encoding utf8NoBom
  {
    get => global::AasRepositoryHelpers.ConceptCatalog.Utf8NoBomEncoding;
  }

  /// <summary>
  /// Culture used by fmtDouble and fmtInt so decimal separators and signs stay fixed whatever the
  /// current culture is.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static CultureInfo InvariantCulture => global::AasRepositoryHelpers.ConceptCatalog.InvariantCultureInfo;

  /// <summary>
  /// NaN and infinities become "0"; other values are rounded to six decimal places and written with
  /// up to 15 significant digits. For example, 0.1 + 0.2 is 0.30000000000000004, which rounds to
  /// 0.3 and prints "0.3", and 1234.5678912 prints "1234.567891".
  /// </summary>
  internal static string fmtDouble(double v)
  {
    if (double.IsNaN(v) || double.IsInfinity(v))
      return "0";
    double rounded = Math.Round(v, 6);
    CultureInfo inv = EquipmentLifecycleSubmodels.InvariantCulture;
    return rounded.ToString("G15", (IFormatProvider) inv);
  }

  /// <summary>
  /// Invariant formatting, e.g. -42 gives "-42" whatever the current culture.
  /// </summary>
  internal static string fmtInt(int v)
  {
    CultureInfo inv = EquipmentLifecycleSubmodels.InvariantCulture;
    return v.ToString((IFormatProvider) inv);
  }

  /// <summary>
  /// Lower-case literals, unlike bool.ToString, which yields "True" and "False".
  /// </summary>
  internal static string fmtBool(bool v) => !v ? "false" : "true";

  /// <summary>
  /// Returns the SHA-256 digest of bytes as 64 lower-case hex characters; Convert.ToHexString
  /// yields upper case, hence ToLowerInvariant.
  /// </summary>
  internal static string sha256HexBytes(byte[] bytes)
  {
    byte[] bytes1 = SHA256.HashData(bytes);
    return Convert.ToHexString(bytes1).ToLowerInvariant();
  }

  /// <summary>
  /// Trims raw and keeps ASCII letters, digits and underscores, turning every other character
  /// (spaces, hyphens, accented or Hangul letters) into '_'. It then strips leading and trailing
  /// underscores, returns "Item" when nothing is left, and prefixes "N_" when the result starts
  /// with a digit. Example: " 3-Phase Motor " becomes "3_Phase_Motor" and then "N_3_Phase_Motor".
  /// raw must not be null, since Trim is called on it directly.
  /// </summary>
  internal static string SanitizeIdentifierChars(string raw, Unit unitVar)
  {
    StringBuilder sb = new StringBuilder();
    string trimmed = raw.Trim();
    for (int i = 0; i < trimmed.Length; i++)
    {
      char ch = trimmed[i];
      bool isLetter = (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z');
      bool isDigit = ch >= '0' && ch <= '9';
      sb.Append(isLetter || isDigit || ch == '_' ? ch : '_');
    }
    // Replaced runs are not merged, so "a  b" gives "a__b"; input made only of symbols, such as
    // "--", ends up with nothing left after the trim.
    string result = sb.ToString().Trim('_');
    if (string.Equals(result, ""))
      return "Item";
    // Only an ASCII digit can be first here, since every other kept character is a letter or an
    // underscore and leading underscores were trimmed.
    return char.IsDigit(result[0]) ? $"N_{result}" : result;
  }

  /// <summary>
  /// Null, empty or whitespace-only input maps straight to "Item"; anything else goes through
  /// SanitizeIdentifierChars.
  /// </summary>
  internal static string sanitizeIdShortPart(string raw)
  {
    return string.IsNullOrWhiteSpace(raw) ? "Item" : EquipmentLifecycleSubmodels.SanitizeIdentifierChars(raw, null);
  }

  /// <summary>
  /// Throws ArgumentException naming paramName when raw is null, empty or whitespace. It also
  /// throws when the trimmed name contains '/', '\', "..", or any of : * ? " &lt; &gt; |, and
  /// otherwise returns the trimmed name. Example: " report.pdf " returns "report.pdf", while
  /// "a..b.pdf" is rejected for its two dots in a row.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {1, 1})]
  internal static string sanitizeFileName(string paramName, string raw)
  {
    if (string.IsNullOrWhiteSpace(raw))
      throw new ArgumentException("fileName must be a non-empty file name.", paramName);
    string trimmed = raw.Trim();
    if (trimmed.Contains("/") || trimmed.Contains("\\") || trimmed.Contains("..") || trimmed.IndexOfAny(new char[7]{':', '*', '?', '"', '<', '>', '|'}) >= 0)
    {
      // The offending trimmed name is placed into the message through F# printf formatting.
      string message = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("fileName '%s' must be a single-segment filename without path separators or traversal.")).Invoke(trimmed);
      throw new ArgumentException(message, paramName);
    }
    return trimmed;
  }

  /// <summary>
  /// Maps the lower-cased extension, without its dot, to a MIME type, so "Manual.PDF" gives
  /// application/pdf. txt, md, ds2 and st all map to text/plain, and an unknown or absent extension
  /// falls back to application/octet-stream.
  /// </summary>
  internal static string inferContentType(string fileName)
  {
    string lowerInvariant = Path.GetExtension(fileName).TrimStart('.').ToLowerInvariant();
    return string.Equals(lowerInvariant, "pdf") ? "application/pdf" : (string.Equals(lowerInvariant, "dwg") ? "application/acad" : (string.Equals(lowerInvariant, "dxf") ? "image/vnd.dxf" : (string.Equals(lowerInvariant, "svg") ? "image/svg+xml" : (string.Equals(lowerInvariant, "xlsx") ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" : (string.Equals(lowerInvariant, "html") || string.Equals(lowerInvariant, "htm") ? "text/html" : (string.Equals(lowerInvariant, "json") ? "application/json" : (string.Equals(lowerInvariant, "xml") ? "application/xml" : (string.Equals(lowerInvariant, "csv") ? "text/csv" : (string.Equals(lowerInvariant, "png") ? "image/png" : (string.Equals(lowerInvariant, "jpg") || string.Equals(lowerInvariant, "jpeg") ? "image/jpeg" : (string.Equals(lowerInvariant, "txt") || string.Equals(lowerInvariant, "md") || string.Equals(lowerInvariant, "ds2") || string.Equals(lowerInvariant, "st") ? "text/plain" : "application/octet-stream")))))))))));
  }

  /// <summary>
  /// List of (string, ConceptSpec) pairs taken from ConceptCatalog.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static FSharpList<Tuple<string, ConceptSpec>> lifecycleConceptSpecs
  {
    get => global::AasRepositoryHelpers.ConceptCatalog.ConceptSpecEntries;
  }

  /// <summary>
  /// Handover documentation entries from ConceptCatalog: a label triple, a description triple, an
  /// optional value type and an optional unit pair.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static Tuple<string, string, string> LabelTripleOne => global::AasRepositoryHelpers.ConceptCatalog.HandoverDocumentationLabel;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static Tuple<string, string, string> LabelTripleTwo => global::AasRepositoryHelpers.ConceptCatalog.HandoverDocumentationDescription;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static FSharpOption<string> OptionalLabelOne => global::AasRepositoryHelpers.ConceptCatalog.HandoverDocumentationValueType;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static FSharpOption<Tuple<string, string>> OptionalPairOne => global::AasRepositoryHelpers.ConceptCatalog.HandoverDocumentationUnit;

  /// <summary>
  /// VDI 2770 documentation entries, in the same label, description, value type and unit shape as
  /// the handover group.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static Tuple<string, string, string> LabelTripleThree => global::AasRepositoryHelpers.ConceptCatalog.Vdi2770DocumentationLabel;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static Tuple<string, string, string> LabelTripleFour => global::AasRepositoryHelpers.ConceptCatalog.Vdi2770DocumentationDescription;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static FSharpOption<string> OptionalLabelTwo => global::AasRepositoryHelpers.ConceptCatalog.Vdi2770DocumentationValueType;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static FSharpOption<Tuple<string, string>> OptionalPairTwo
  {
    get => global::AasRepositoryHelpers.ConceptCatalog.Vdi2770DocumentationUnit;
  }

  /// <summary>
  /// Documents entries, in the same four-part shape.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static Tuple<string, string, string> LabelTripleFive => global::AasRepositoryHelpers.ConceptCatalog.DocumentsLabel;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static Tuple<string, string, string> LabelTripleSix => global::AasRepositoryHelpers.ConceptCatalog.DocumentsDescription;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static FSharpOption<string> OptionalLabelThree => global::AasRepositoryHelpers.ConceptCatalog.DocumentsValueType;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static FSharpOption<Tuple<string, string>> OptionalPairThree => global::AasRepositoryHelpers.ConceptCatalog.DocumentsUnit;

  /// <summary>
  /// Document entries: a label, a description and a value type, with no unit accessor.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static Tuple<string, string, string> LabelTripleSeven => global::AasRepositoryHelpers.ConceptCatalog.DocumentLabel;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static Tuple<string, string, string> LabelTripleEight => global::AasRepositoryHelpers.ConceptCatalog.DocumentDescription;

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static FSharpOption<string> OptionalLabelFour => global::AasRepositoryHelpers.ConceptCatalog.DocumentValueType;
}
