/*
 * Defines ordering, equality and hashing for RockwellL5xAoiBundle records. Each one is split into
 * a chain of helpers that test one group of fields and hand off to the next group only when every
 * field so far ties. Ordering runs vendor, plcSeries, engineeringTool and programName, then the
 * AOI name list and counts, then the rung counts and percentage, then the output-write count and
 * the text payloads, ending at sha256. There are two comparison chains: one fixes F#'s generic
 * comparer, and the other threads a caller-supplied IComparer. The two equality chains differ in
 * how a NaN percentage is treated.
 */
using System;
using System.Collections;
using Melronor.Export.PlcVendors.RockwellL5x;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AddressValidation;

internal static class BundleComparers2
{
  internal static int CompareTrailingFields(RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle obj, Unit unitVar)
  {
    // This is the last tier of the ordering chain, reached only when every earlier field ties. The
    // write-tag count decides first, then the four strings in turn.
    int result = bundle.directPhysicalOutputWriteTags.CompareTo(obj.directPhysicalOutputWriteTags);
    if (result != 0)
      return result;
    // CompareOrdinal ranks by UTF-16 code units with no culture rules, so "B" sorts before "a". A
    // null string sorts before any non-null one.
    result = string.CompareOrdinal(bundle.studio5000L5xXml, obj.studio5000L5xXml);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.rockwellCompanionSt, obj.rockwellCompanionSt);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.factoryTalkHmiTagsCsv, obj.factoryTalkHmiTagsCsv);
    if (result != 0)
      return result;
    return string.CompareOrdinal(bundle.sha256, obj.sha256);
  }

  internal static int CompareMidFields(RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle obj, Unit unitVar)
  {
    // The comparer is fixed to F#'s generic comparer here. CompareMidFieldsWithComparer is the
    // same step with the comparer passed in.
    IComparer comparer = LanguagePrimitives.GenericComparer;
    int result = bundle.minimizedRungCount.CompareTo(obj.minimizedRungCount);
    if (result != 0)
      return result;
    result = bundle.mainRllRungCount.CompareTo(obj.mainRllRungCount);
    if (result != 0)
      return result;
    double x = bundle.rungReductionPct;
    double y = obj.rungReductionPct;
    // The three direct tests settle every pair of ordinary doubles. Only when a NaN is involved
    // are all three false, for example x = NaN and y = 2.5, and then the F# comparer decides.
    result = x < y ? -1 : (x > y ? 1 : (x == y ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, x, y)));
    if (result != 0)
      return result;
    // Null is passed for the Unit argument, as at every call between these helpers.
    return CompareTrailingFields(bundle, obj, null);
  }

  internal static int CompareLeadingFields(RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle obj, Unit unitVar)
  {
    IComparer comparer = LanguagePrimitives.GenericComparer;
    FSharpList<string> names = bundle.aoiNames;
    // F# lists compare element by element, so the AOI name list outranks every count checked after
    // it.
    int result = names.CompareTo((object)obj.aoiNames, comparer);
    if (result != 0)
      return result;
    result = bundle.aoiCount.CompareTo(obj.aoiCount);
    if (result != 0)
      return result;
    result = bundle.aoiBodyRungCount.CompareTo(obj.aoiBodyRungCount);
    if (result != 0)
      return result;
    result = bundle.flatRungCount.CompareTo(obj.flatRungCount);
    if (result != 0)
      return result;
    return CompareMidFields(bundle, obj, null);
  }

  internal static int CompareBundleOrdered(RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle obj, int n, Unit unitVar)
  {
    // A positive n short-circuits and is returned unchanged. Zero or a negative n does not, and
    // the vendor-led field chain runs instead.
    if (n > 0)
      return n;
    // targetProfile is not read in this chain, so vendor is the first field compared.
    int result = string.CompareOrdinal(bundle.vendor, obj.vendor);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.plcSeries, obj.plcSeries);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.engineeringTool, obj.engineeringTool);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.programName, obj.programName);
    if (result != 0)
      return result;
    return CompareLeadingFields(bundle, obj, null);
  }

  internal static int CompareTrailingFieldsOrdinal(RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle objTemp, Unit unitVar)
  {
    // Uses the same field order and ordinal rules as CompareTrailingFields. This copy ends the
    // comparer-threading chain.
    int result = bundle.directPhysicalOutputWriteTags.CompareTo(objTemp.directPhysicalOutputWriteTags);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.studio5000L5xXml, objTemp.studio5000L5xXml);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.rockwellCompanionSt, objTemp.rockwellCompanionSt);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.factoryTalkHmiTagsCsv, objTemp.factoryTalkHmiTagsCsv);
    if (result != 0)
      return result;
    return string.CompareOrdinal(bundle.sha256, objTemp.sha256);
  }

  /// <summary>
  /// This is the mid tier with the caller's comparer: the rung counts, then the percentage, whose
  /// NaN cases go to comp rather than to the fixed generic comparer.
  /// </summary>
  internal static int CompareMidFieldsWithComparer(IComparer comp, RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle objTemp, Unit unitVar)
  {
    int result = bundle.minimizedRungCount.CompareTo(objTemp.minimizedRungCount);
    if (result != 0)
      return result;
    result = bundle.mainRllRungCount.CompareTo(objTemp.mainRllRungCount);
    if (result != 0)
      return result;
    double x = bundle.rungReductionPct;
    double y = objTemp.rungReductionPct;
    result = x < y ? -1 : (x > y ? 1 : (x == y ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y)));
    if (result != 0)
      return result;
    return CompareTrailingFieldsOrdinal(bundle, objTemp, null);
  }

  internal static int CompareLeadingFieldsWithComparer(IComparer comp, RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle objTemp, Unit unitVar)
  {
    FSharpList<string> names = bundle.aoiNames;
    // The caller's comparer drives the list comparison here instead of the fixed generic one.
    int result = names.CompareTo((object)objTemp.aoiNames, comp);
    if (result != 0)
      return result;
    result = bundle.aoiCount.CompareTo(objTemp.aoiCount);
    if (result != 0)
      return result;
    result = bundle.aoiBodyRungCount.CompareTo(objTemp.aoiBodyRungCount);
    if (result != 0)
      return result;
    result = bundle.flatRungCount.CompareTo(objTemp.flatRungCount);
    if (result != 0)
      return result;
    return CompareMidFieldsWithComparer(comp, bundle, objTemp, null);
  }

  internal static int CompareBundleOrderedWithComparer(IComparer comp, RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle objTemp, int n, Unit unitVar)
  {
    // Applies the same short-circuit on a positive n as CompareBundleOrdered.
    if (n > 0)
      return n;
    int result = string.CompareOrdinal(bundle.vendor, objTemp.vendor);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.plcSeries, objTemp.plcSeries);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.engineeringTool, objTemp.engineeringTool);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(bundle.programName, objTemp.programName);
    if (result != 0)
      return result;
    return CompareLeadingFieldsWithComparer(comp, bundle, objTemp, null);
  }

  /// <summary>
  /// Folds a hash of every field into one accumulator. It starts from sha256 and ends with
  /// targetProfile, the reverse of the order the equality chains test them.
  /// </summary>
  internal static int GetBundleHashCode(IEqualityComparer comp, RockwellL5xAoiBundle bundle, Unit unitVar)
  {
    // Each step adds the field hash, the accumulator shifted left 6, the accumulator shifted right
    // 2, and a constant. The arithmetic wraps on overflow in the default unchecked context.
    // Example: from a = 0 with a field hash of 10, the first step yields -1640531527 + 10 =
    // -1640531517.
    static int Mix(int acc, int hash) => -1640531527 + (hash + ((acc << 6) + (acc >> 2)));

    int a = 0;
    // A null string contributes 0 rather than throwing, so null mixes the same as a string whose
    // hash is 0.
    a = Mix(a, bundle.sha256?.GetHashCode() ?? 0);
    a = Mix(a, bundle.factoryTalkHmiTagsCsv?.GetHashCode() ?? 0);
    a = Mix(a, bundle.rockwellCompanionSt?.GetHashCode() ?? 0);
    a = Mix(a, bundle.studio5000L5xXml?.GetHashCode() ?? 0);
    a = Mix(a, bundle.directPhysicalOutputWriteTags);
    // The double is hashed through comp, so the comparer that drives equality also shapes this
    // value.
    a = Mix(a, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, bundle.rungReductionPct));
    a = Mix(a, bundle.mainRllRungCount);
    a = Mix(a, bundle.minimizedRungCount);
    a = Mix(a, bundle.flatRungCount);
    a = Mix(a, bundle.aoiBodyRungCount);
    a = Mix(a, bundle.aoiCount);
    // The name list is hashed through comp, so its elements follow the caller's hashing.
    a = Mix(a, bundle.aoiNames.GetHashCode(comp));
    a = Mix(a, bundle.programName?.GetHashCode() ?? 0);
    a = Mix(a, bundle.engineeringTool?.GetHashCode() ?? 0);
    a = Mix(a, bundle.plcSeries?.GetHashCode() ?? 0);
    a = Mix(a, bundle.vendor?.GetHashCode() ?? 0);
    // targetProfile is mixed last. It takes part in equality and hashing but not in either
    // ordering chain.
    a = Mix(a, bundle.targetProfile?.GetHashCode() ?? 0);
    return a;
  }

  internal static bool EqualsTrailingFields(RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle obj, Unit unitVar)
  {
    // The percentage is tested with ==, so a NaN rungReductionPct on both sides makes this false,
    // and the whole comparer-based equality false with it.
    return bundle.flatRungCount == obj.flatRungCount
      && bundle.minimizedRungCount == obj.minimizedRungCount
      && bundle.mainRllRungCount == obj.mainRllRungCount
      && bundle.rungReductionPct == obj.rungReductionPct
      && bundle.directPhysicalOutputWriteTags == obj.directPhysicalOutputWriteTags
      && string.Equals(bundle.studio5000L5xXml, obj.studio5000L5xXml)
      && string.Equals(bundle.rockwellCompanionSt, obj.rockwellCompanionSt)
      && string.Equals(bundle.factoryTalkHmiTagsCsv, obj.factoryTalkHmiTagsCsv)
      && string.Equals(bundle.sha256, obj.sha256);
  }

  /// <summary>
  /// This equality threads comp only into the name list; the scalars and strings use their own
  /// equality, and EqualsTrailingFields completes the check.
  /// </summary>
  internal static bool EqualsBundleWithComparer(RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle obj, IEqualityComparer comp, Unit unitVar)
  {
    // string.Equals(string, string) is ordinal and treats two nulls as equal.
    return string.Equals(bundle.targetProfile, obj.targetProfile)
      && string.Equals(bundle.vendor, obj.vendor)
      && string.Equals(bundle.plcSeries, obj.plcSeries)
      && string.Equals(bundle.engineeringTool, obj.engineeringTool)
      && string.Equals(bundle.programName, obj.programName)
      && bundle.aoiNames.Equals((object)obj.aoiNames, comp)
      && bundle.aoiCount == obj.aoiCount
      && bundle.aoiBodyRungCount == obj.aoiBodyRungCount
      && EqualsTrailingFields(bundle, obj, null);
  }

  internal static bool EqualsMidFields(RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle obj, Unit unitVar)
  {
    if (bundle.minimizedRungCount != obj.minimizedRungCount || bundle.mainRllRungCount != obj.mainRllRungCount)
      return false;
    double x = bundle.rungReductionPct;
    double y = obj.rungReductionPct;
    // Unlike EqualsTrailingFields, two NaN percentages count as equal here. With x = NaN and y =
    // NaN, x == y is false but both IsNaN calls are true, so pctEqual is true.
    bool pctEqual = x == y || (double.IsNaN(x) && double.IsNaN(y));
    return pctEqual
      && bundle.directPhysicalOutputWriteTags == obj.directPhysicalOutputWriteTags
      && string.Equals(bundle.studio5000L5xXml, obj.studio5000L5xXml)
      && string.Equals(bundle.rockwellCompanionSt, obj.rockwellCompanionSt)
      && string.Equals(bundle.factoryTalkHmiTagsCsv, obj.factoryTalkHmiTagsCsv)
      && string.Equals(bundle.sha256, obj.sha256);
  }

  /// <summary>
  /// Checks the same fields as EqualsBundleWithComparer but ends in the NaN-tolerant
  /// EqualsMidFields. Two bundles that differ only in both having NaN percentages are therefore
  /// equal here and unequal there.
  /// </summary>
  internal static bool EqualsBundle(RockwellL5xAoiBundle bundle, RockwellL5xAoiBundle obj, Unit unitVar)
  {
    return string.Equals(bundle.targetProfile, obj.targetProfile)
      && string.Equals(bundle.vendor, obj.vendor)
      && string.Equals(bundle.plcSeries, obj.plcSeries)
      && string.Equals(bundle.engineeringTool, obj.engineeringTool)
      && string.Equals(bundle.programName, obj.programName)
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(bundle.aoiNames, obj.aoiNames)
      && bundle.aoiCount == obj.aoiCount
      && bundle.aoiBodyRungCount == obj.aoiBodyRungCount
      && bundle.flatRungCount == obj.flatRungCount
      && EqualsMidFields(bundle, obj, null);
  }
}
