/*
 * Supplies the structural comparison, equality and hashing for three record types: scenario
 * injections, compiled SILS runtime bundles and run summaries. It also supplies the default empty
 * injection. Each ordering is split across helper methods, each of which compares a run of fields
 * and then hands over to the next, so the first non-zero field result decides and later fields are
 * never read. Methods that take an IComparer or IEqualityComparer pass it down into nested
 * records, maps and byte arrays; the others use F#'s GenericComparer for ordering and
 * equivalence-relation equality or Equals for equality. Hashes fold fields into one int with a
 * shift-and-add mix, and values that equality treats as equal must also hash equal, so a field
 * added to one of these paths has to be added to the matching ones.
 */
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

using System.Collections.Generic;
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Rt;

namespace Melronor.Runtime {
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class DsRtSilsRuntime {
    /// <summary>
    /// Lists the nine injection fields in declaration order, StopPulseSet first and DropWireWindow
    /// last. The comparers below match the two arrays position by position, so a new field must go
    /// here in its declared place. The argument is read at once, so a null injection throws here.
    /// </summary>
    private static object[] InjectionFields(DsRtSilsRuntime.SilsScenarioInjection i) {
      return new object[] { i.StopPulseSet, i.StartPulseSet, i.HoldWindow, i.ResetPulseSet, i.IntOverrideMap, i.RealOverrideMap, i.BoolOverrideMap, i.SensorOverrideMap, i.DropWireWindow };
    }

    /// <summary>
    /// Orders injections field by field in declaration order; null sorts first.
    /// </summary>
    internal static int CompareScenarioInjections(DsRtSilsRuntime.SilsScenarioInjection @this, DsRtSilsRuntime.SilsScenarioInjection obj, Microsoft.FSharp.Core.Unit unitVar) {
      // Only obj is checked for null; @this is read by InjectionFields, so a null @this throws.
      // Otherwise both field arrays go to CompareFields with F#'s GenericComparer rather than a
      // caller-supplied comparer.
      return obj == null ? 1 : PlantFeatures.ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, InjectionFields(@this), InjectionFields(obj));
    }

    internal static int CompareScenarioInjectionsWith(System.Collections.IComparer comp, DsRtSilsRuntime.SilsScenarioInjection @this, object obj, DsRtSilsRuntime.SilsScenarioInjection objTyped, Microsoft.FSharp.Core.Unit unitVar) {
      // Works like CompareScenarioInjections, except that the caller's comparer is passed to
      // CompareFields, so the nested sets, maps and options are ordered with it. The null test is
      // made on objTyped, the typed view of the argument.
      return objTyped == null ? 1 : PlantFeatures.ArtifactScanComparers.CompareFields(comp, InjectionFields(@this), InjectionFields(objTyped));
    }

    /// <summary>
    /// The fields after StopPulseSet, which the caller has already checked.
    /// </summary>
    internal static bool EqualScenarioInjectionsWith(DsRtSilsRuntime.SilsScenarioInjection @this, DsRtSilsRuntime.SilsScenarioInjection obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar) {
      // Hands every position of both InjectionFields arrays, StopPulseSet included, to EqualFields
      // with the caller's comparer. There is no null test here: obj is read by InjectionFields, so
      // the caller must have ruled out null first.
      return PlantFeatures.ArtifactScanComparers.EqualFields(comp, InjectionFields(@this), InjectionFields(obj));
    }

    internal static bool EqualScenarioInjections(DsRtSilsRuntime.SilsScenarioInjection @this, DsRtSilsRuntime.SilsScenarioInjection obj, Microsoft.FSharp.Core.Unit unitVar) {
      // A null obj is unequal. Otherwise the two field arrays go to EqualFieldsER, which takes no
      // comparer.
      return obj != null && PlantFeatures.ArtifactScanComparers.EqualFieldsER(InjectionFields(@this), InjectionFields(obj));
    }

    /// <summary>
    /// Folds the fields into one int in reverse declaration order, DropWireWindow first and
    /// StopPulseSet last. It hashes each field with the caller's comparer, so the result agrees
    /// with EqualScenarioInjectionsWith under the same comparer.
    /// </summary>
    internal static int HashScenarioInjection(System.Collections.IEqualityComparer comp, DsRtSilsRuntime.SilsScenarioInjection @this, Microsoft.FSharp.Core.Unit unitVar) {
      int hash = 0;
      // Each step computes hash = -1640531527 + fieldHash + (hash << 6) + (hash >> 2). The left
      // shift is done on the bits as uint and cast back, while hash >> 2 is an arithmetic shift
      // that keeps the sign. Starting from 0, the first step yields -1640531527 +
      // h(DropWireWindow); every later step mixes the running value, so swapping two lines changes
      // the hash of every injection.
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<System.Tuple<long, long>>>(comp, @this.DropWireWindow) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<long, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.PlantValue>>>(comp, @this.SensorOverrideMap) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<long, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool>>>>(comp, @this.BoolOverrideMap) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<long, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, float>>>>(comp, @this.RealOverrideMap) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<long, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, int>>>>(comp, @this.IntOverrideMap) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpSet<long>>(comp, @this.ResetPulseSet) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<System.Tuple<long, long>>>(comp, @this.HoldWindow) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpSet<long>>(comp, @this.StartPulseSet) + ((int)((uint)hash << 6) + (hash >> 2)));
      // The last field, StopPulseSet, is folded in the return expression instead of being stored
      // back in hash.
      return -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpSet<long>>(comp, @this.StopPulseSet) + ((int)((uint)hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Exposed as an F# module value. Each read returns whatever
    /// PlantFeatures.ScenarioDefaults.DefaultInjection holds at that moment.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static DsRtSilsRuntime.SilsScenarioInjection emptyInjection {
      get {
        return PlantFeatures.ScenarioDefaults.DefaultInjection;
      }
    }

    /// <summary>
    /// Last shown link of the plain ordering chain. It compares bindingDiffJson ordinally, then
    /// plan, ir2 and lowered through their own CompareTo with GenericComparer, and returns at the
    /// first non-zero result.
    /// </summary>
    internal static int CompareBundlePlans(DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle obj, Microsoft.FSharp.Core.Unit unitVar) {
      int order = default(int);
      System.Collections.IComparer comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      // string.CompareOrdinal orders by UTF-16 code units, not by culture, and puts null before
      // any non-null string. Only the sign of its result is meaningful, and the chain returns that
      // raw value, so callers must test the sign and not expect exactly -1 or 1.
      order = string.CompareOrdinal(@this.bindingDiffJson, obj.bindingDiffJson);
      if (order < 0) {
        return order;
      }
      else {
      if (order > 0) {
        return order;
      }
      else {
      comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int order2 = default(int);
      Melronor.Rt.RtHils.RtExecPlanV2 leftPlan = @this.plan;
      Melronor.Rt.RtHils.RtExecPlanV2 rightPlan = obj.plan;
      // The nested execution plan is ordered by its own CompareTo, with the comparer passed in, so
      // its internal field order decides ties here.
      order2 = leftPlan.CompareTo(rightPlan, comparer);
      if (order2 < 0) {
        return order2;
      }
      else {
      if (order2 > 0) {
        return order2;
      }
      else {
      comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int order3 = default(int);
      Melronor.Ir.ControlProjectIr leftIr = @this.ir2;
      Melronor.Ir.ControlProjectIr rightIr = obj.ir2;
      order3 = leftIr.CompareTo(rightIr, comparer);
      if (order3 < 0) {
        return order3;
      }
      else {
      if (order3 > 0) {
        return order3;
      }
      else {
      comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int order4 = default(int);
      Melronor.Codegen.TypedPlcIr.LoweredPlcBundle leftLowered = @this.lowered;
      Melronor.Codegen.TypedPlcIr.LoweredPlcBundle rightLowered = obj.lowered;
      order4 = leftLowered.CompareTo(rightLowered, comparer);
      if (order4 < 0) {
        return order4;
      }
      else {
      // Only a negative order4 returns here. A zero or positive order4 is passed on to
      // CompareBundleTail together with both bundles.
      return DsRtSilsRuntime.CompareBundleTail(@this, obj, order4, null);
      }
      }
      }
      }
      }
      }
      }
    }

    /// <summary>
    /// Third link of the plain chain, called from CompareBundleBlobs. n is that method's planBytes
    /// result, which is never negative on this path because negatives return earlier. A positive n
    /// ends the comparison; zero continues through the four SHA-256 strings to CompareBundlePlans.
    /// </summary>
    internal static int CompareBundleNames(DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle obj, int n, Microsoft.FSharp.Core.Unit unitVar) {
      if (n > 0) {
        return n;
      }
      else {
      int order = default(int);
      order = string.CompareOrdinal(@this.loadedArtifactSha256, obj.loadedArtifactSha256);
      if (order < 0) {
        return order;
      }
      else {
      if (order > 0) {
        return order;
      }
      else {
      int order2 = string.CompareOrdinal(@this.ioBindingSha256, obj.ioBindingSha256);
      if (order2 < 0) {
        return order2;
      }
      else {
      if (order2 > 0) {
        return order2;
      }
      else {
      int order3 = string.CompareOrdinal(@this.baseIoBindingSha256, obj.baseIoBindingSha256);
      if (order3 < 0) {
        return order3;
      }
      else {
      if (order3 > 0) {
        return order3;
      }
      else {
      int order4 = string.CompareOrdinal(@this.hmiSchemaSha256, obj.hmiSchemaSha256);
      if (order4 < 0) {
        return order4;
      }
      else {
      if (order4 > 0) {
        return order4;
      }
      else {
      // All four hash strings tied, so the plan, IR and lowered fields decide.
      return DsRtSilsRuntime.CompareBundlePlans(@this, obj, null);
      }
      }
      }
      }
      }
      }
      }
      }
      }
    }

    /// <summary>
    /// Second link of the plain chain, reached from CompareBundleHeaders once its fields tie. It
    /// compares controlIrSha256, programHash, corePlanBytes, corePlanSha256 and planBytes in that
    /// order.
    /// </summary>
    internal static int CompareBundleBlobs(DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle obj, Microsoft.FSharp.Core.Unit unitVar) {
      int order = default(int);
      order = string.CompareOrdinal(@this.controlIrSha256, obj.controlIrSha256);
      if (order < 0) {
        return order;
      }
      else {
      if (order > 0) {
        return order;
      }
      else {
      int order2 = string.CompareOrdinal(@this.programHash, obj.programHash);
      if (order2 < 0) {
        return order2;
      }
      else {
      if (order2 > 0) {
        return order2;
      }
      else {
      // Byte arrays are ordered by F#'s generic comparison, which checks length before contents
      // and not identity. A 1-byte array orders before any 2-byte array; equal lengths are then
      // compared byte by byte.
      int order3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.corePlanBytes, obj.corePlanBytes);
      if (order3 < 0) {
        return order3;
      }
      else {
      if (order3 > 0) {
        return order3;
      }
      else {
      int order4 = string.CompareOrdinal(@this.corePlanSha256, obj.corePlanSha256);
      if (order4 < 0) {
        return order4;
      }
      else {
      if (order4 > 0) {
        return order4;
      }
      else {
      int order5 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.planBytes, obj.planBytes);
      if (order5 < 0) {
        return order5;
      }
      else {
      // order5 is only known to be non-negative here. CompareBundleNames receives it and returns
      // it at once if it is positive.
      return DsRtSilsRuntime.CompareBundleNames(@this, obj, order5, null);
      }
      }
      }
      }
      }
      }
      }
      }
      }
    }

    /// <summary>
    /// Entry point of the plain ordering chain. It compares languageVersion, scanPeriodMs,
    /// sourceSha256 and sdfSha256, and leaves the blob, name and plan fields to the helpers above.
    /// </summary>
    internal static int CompareBundleHeaders(DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle obj, Microsoft.FSharp.Core.Unit unitVar) {
      int order = default(int);
      order = string.CompareOrdinal(@this.languageVersion, obj.languageVersion);
      if (order < 0) {
        return order;
      }
      else {
      if (order > 0) {
        return order;
      }
      else {
      int order2 = default(int);
      int leftPeriod = @this.scanPeriodMs;
      int rightPeriod = obj.scanPeriodMs;
      // The period is compared with explicit tests that give -1, 0 or 1 instead of a subtraction.
      // Extreme values, such as int.MinValue against 1, therefore cannot overflow into the wrong
      // sign.
      order2 = ((leftPeriod > rightPeriod) ? 1 : ((leftPeriod < rightPeriod) ? -1 : 0));
      if (order2 < 0) {
        return order2;
      }
      else {
      if (order2 > 0) {
        return order2;
      }
      else {
      int order3 = string.CompareOrdinal(@this.sourceSha256, obj.sourceSha256);
      if (order3 < 0) {
        return order3;
      }
      else {
      if (order3 > 0) {
        return order3;
      }
      else {
      int order4 = string.CompareOrdinal(@this.sdfSha256, obj.sdfSha256);
      if (order4 < 0) {
        return order4;
      }
      else {
      if (order4 > 0) {
        return order4;
      }
      else {
      // All header fields tied, so ordering continues with the blob fields.
      return DsRtSilsRuntime.CompareBundleBlobs(@this, obj, null);
      }
      }
      }
      }
      }
      }
      }
      }
    }

    /// <summary>
    /// Comparer-aware counterpart of CompareBundlePlans. Strings are still compared ordinally, but
    /// plan, ir2 and lowered are compared with comp, and a non-negative order4 goes on to
    /// CompareBundleTailWith.
    /// </summary>
    internal static int CompareBundlePlansWith(System.Collections.IComparer comp, DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle objTemp, Microsoft.FSharp.Core.Unit unitVar) {
      int order = string.CompareOrdinal(@this.bindingDiffJson, objTemp.bindingDiffJson);
      if (order < 0) {
        return order;
      }
      else {
      if (order > 0) {
        return order;
      }
      else {
      int order2 = default(int);
      Melronor.Rt.RtHils.RtExecPlanV2 leftPlan = @this.plan;
      Melronor.Rt.RtHils.RtExecPlanV2 rightPlan = objTemp.plan;
      // comp is what makes this differ from the plain chain: nested records inside the plan are
      // ordered with the caller's comparer.
      order2 = leftPlan.CompareTo(rightPlan, comp);
      if (order2 < 0) {
        return order2;
      }
      else {
      if (order2 > 0) {
        return order2;
      }
      else {
      int order3 = default(int);
      Melronor.Ir.ControlProjectIr leftIr = @this.ir2;
      Melronor.Ir.ControlProjectIr rightIr = objTemp.ir2;
      order3 = leftIr.CompareTo(rightIr, comp);
      if (order3 < 0) {
        return order3;
      }
      else {
      if (order3 > 0) {
        return order3;
      }
      else {
      int order4 = default(int);
      Melronor.Codegen.TypedPlcIr.LoweredPlcBundle leftLowered = @this.lowered;
      Melronor.Codegen.TypedPlcIr.LoweredPlcBundle rightLowered = objTemp.lowered;
      order4 = leftLowered.CompareTo(rightLowered, comp);
      if (order4 < 0) {
        return order4;
      }
      else {
      return DsRtSilsRuntime.CompareBundleTailWith(comp, @this, objTemp, order4, null);
      }
      }
      }
      }
      }
      }
      }
    }

    /// <summary>
    /// Uses the same field order as CompareBundleNames. n comes from CompareBundleBlobsWith and is
    /// never negative on this path.
    /// </summary>
    internal static int CompareBundleNamesWith(System.Collections.IComparer comp, DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle objTemp, int n, Microsoft.FSharp.Core.Unit unitVar) {
      if (n > 0) {
        return n;
      }
      else {
      int order = string.CompareOrdinal(@this.loadedArtifactSha256, objTemp.loadedArtifactSha256);
      if (order < 0) {
        return order;
      }
      else {
      if (order > 0) {
        return order;
      }
      else {
      int order2 = string.CompareOrdinal(@this.ioBindingSha256, objTemp.ioBindingSha256);
      if (order2 < 0) {
        return order2;
      }
      else {
      if (order2 > 0) {
        return order2;
      }
      else {
      int order3 = string.CompareOrdinal(@this.baseIoBindingSha256, objTemp.baseIoBindingSha256);
      if (order3 < 0) {
        return order3;
      }
      else {
      if (order3 > 0) {
        return order3;
      }
      else {
      int order4 = string.CompareOrdinal(@this.hmiSchemaSha256, objTemp.hmiSchemaSha256);
      if (order4 < 0) {
        return order4;
      }
      else {
      if (order4 > 0) {
        return order4;
      }
      else {
      return DsRtSilsRuntime.CompareBundlePlansWith(comp, @this, objTemp, null);
      }
      }
      }
      }
      }
      }
      }
      }
      }
    }

    /// <summary>
    /// Mirrors CompareBundleBlobs, but both byte arrays are compared with comp instead of
    /// GenericComparer. order5 is passed on unchanged when it is zero or positive.
    /// </summary>
    internal static int CompareBundleBlobsWith(System.Collections.IComparer comp, DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle objTemp, Microsoft.FSharp.Core.Unit unitVar) {
      int order = string.CompareOrdinal(@this.controlIrSha256, objTemp.controlIrSha256);
      if (order < 0) {
        return order;
      }
      else {
      if (order > 0) {
        return order;
      }
      else {
      int order2 = string.CompareOrdinal(@this.programHash, objTemp.programHash);
      if (order2 < 0) {
        return order2;
      }
      else {
      if (order2 > 0) {
        return order2;
      }
      else {
      int order3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, @this.corePlanBytes, objTemp.corePlanBytes);
      if (order3 < 0) {
        return order3;
      }
      else {
      if (order3 > 0) {
        return order3;
      }
      else {
      int order4 = string.CompareOrdinal(@this.corePlanSha256, objTemp.corePlanSha256);
      if (order4 < 0) {
        return order4;
      }
      else {
      if (order4 > 0) {
        return order4;
      }
      else {
      int order5 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, @this.planBytes, objTemp.planBytes);
      if (order5 < 0) {
        return order5;
      }
      else {
      return DsRtSilsRuntime.CompareBundleNamesWith(comp, @this, objTemp, order5, null);
      }
      }
      }
      }
      }
      }
      }
      }
      }
    }

    /// <summary>
    /// Entry of the comparer-aware chain. Unlike CompareBundleHeaders, it takes a prior result n
    /// and returns it when positive. A zero or negative n is discarded: with n = -3, the result
    /// still comes from languageVersion onward.
    /// </summary>
    internal static int CompareBundleHeadersWith(System.Collections.IComparer comp, DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle objTemp, int n, Microsoft.FSharp.Core.Unit unitVar) {
      if (n > 0) {
        return n;
      }
      else {
      int order = string.CompareOrdinal(@this.languageVersion, objTemp.languageVersion);
      if (order < 0) {
        return order;
      }
      else {
      if (order > 0) {
        return order;
      }
      else {
      int order2 = default(int);
      int leftPeriod = @this.scanPeriodMs;
      int rightPeriod = objTemp.scanPeriodMs;
      order2 = ((leftPeriod > rightPeriod) ? 1 : ((leftPeriod < rightPeriod) ? -1 : 0));
      if (order2 < 0) {
        return order2;
      }
      else {
      if (order2 > 0) {
        return order2;
      }
      else {
      int order3 = string.CompareOrdinal(@this.sourceSha256, objTemp.sourceSha256);
      if (order3 < 0) {
        return order3;
      }
      else {
      if (order3 > 0) {
        return order3;
      }
      else {
      int order4 = string.CompareOrdinal(@this.sdfSha256, objTemp.sdfSha256);
      if (order4 < 0) {
        return order4;
      }
      else {
      if (order4 > 0) {
        return order4;
      }
      else {
      // All header fields tied under ordinal and integer comparison, so ordering continues with
      // the blob fields using comp.
      return DsRtSilsRuntime.CompareBundleBlobsWith(comp, @this, objTemp, null);
      }
      }
      }
      }
      }
      }
      }
      }
      }
    }

    /// <summary>
    /// Hashes the bundle from requiresPlantIo to projectName with the same mixing step as
    /// HashScenarioInjection. A bool adds 1 or 0, and strings, byte arrays and nested records each
    /// add their own hash.
    /// </summary>
    internal static int HashBundle(System.Collections.IEqualityComparer comp, DsRtSilsRuntime.CompiledSilsRtBundle @this, Microsoft.FSharp.Core.Unit unitVar) {
      int hash = 0;
      hash = -1640531527 + ((@this.requiresPlantIo ? 1 : 0) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.outputPlantChannels.GetHashCode(comp) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.inputPlantChannels.GetHashCode(comp) + ((int)((uint)hash << 6) + (hash >> 2)));
      // baseRt2 and plan use their parameterless GetHashCode. This matches EqualBundlePlans, which
      // compares them with Equals rather than with comp.
      hash = -1640531527 + (@this.baseRt2.GetHashCode() + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.lowered.GetHashCode(comp) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.ir2.GetHashCode(comp) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.plan.GetHashCode() + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed1 = -1640531527;
      string text1 = @this.bindingDiffJson;
      int textHash1;
      // A null string contributes 0. The .NET string hash is randomized per process on modern
      // runtimes, so these hashes must not be stored or compared across runs.
      if (text1 == null) {
      textHash1 = 0;
      }
      else {
      textHash1 = ((object)text1).GetHashCode();
      }
      hash = seed1 + (textHash1 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed2 = -1640531527;
      string text2 = @this.hmiSchemaSha256;
      int textHash2;
      if (text2 == null) {
      textHash2 = 0;
      }
      else {
      textHash2 = ((object)text2).GetHashCode();
      }
      hash = seed2 + (textHash2 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed3 = -1640531527;
      string text3 = @this.baseIoBindingSha256;
      int textHash3;
      if (text3 == null) {
      textHash3 = 0;
      }
      else {
      textHash3 = ((object)text3).GetHashCode();
      }
      hash = seed3 + (textHash3 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed4 = -1640531527;
      string text4 = @this.ioBindingSha256;
      int textHash4;
      if (text4 == null) {
      textHash4 = 0;
      }
      else {
      textHash4 = ((object)text4).GetHashCode();
      }
      hash = seed4 + (textHash4 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed5 = -1640531527;
      string text5 = @this.loadedArtifactSha256;
      int textHash5;
      if (text5 == null) {
      textHash5 = 0;
      }
      else {
      textHash5 = ((object)text5).GetHashCode();
      }
      hash = seed5 + (textHash5 + ((int)((uint)hash << 6) + (hash >> 2)));
      // planBytes goes through F#'s generic hash with comp, which hashes array contents, so two
      // arrays with equal bytes hash alike whatever their identity.
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, @this.planBytes) + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed6 = -1640531527;
      string text6 = @this.corePlanSha256;
      int textHash6;
      if (text6 == null) {
      textHash6 = 0;
      }
      else {
      textHash6 = ((object)text6).GetHashCode();
      }
      hash = seed6 + (textHash6 + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, @this.corePlanBytes) + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed7 = -1640531527;
      string text7 = @this.programHash;
      int textHash7;
      if (text7 == null) {
      textHash7 = 0;
      }
      else {
      textHash7 = ((object)text7).GetHashCode();
      }
      hash = seed7 + (textHash7 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed8 = -1640531527;
      string text8 = @this.controlIrSha256;
      int textHash8;
      if (text8 == null) {
      textHash8 = 0;
      }
      else {
      textHash8 = ((object)text8).GetHashCode();
      }
      hash = seed8 + (textHash8 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed9 = -1640531527;
      string text9 = @this.sdfSha256;
      int textHash9;
      if (text9 == null) {
      textHash9 = 0;
      }
      else {
      textHash9 = ((object)text9).GetHashCode();
      }
      hash = seed9 + (textHash9 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed10 = -1640531527;
      string text10 = @this.sourceSha256;
      int textHash10;
      if (text10 == null) {
      textHash10 = 0;
      }
      else {
      textHash10 = ((object)text10).GetHashCode();
      }
      hash = seed10 + (textHash10 + ((int)((uint)hash << 6) + (hash >> 2)));
      // The int scan period is added directly as its own hash.
      hash = -1640531527 + (@this.scanPeriodMs + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed11 = -1640531527;
      string text11 = @this.languageVersion;
      int textHash11;
      if (text11 == null) {
      textHash11 = 0;
      }
      else {
      textHash11 = ((object)text11).GetHashCode();
      }
      hash = seed11 + (textHash11 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed12 = -1640531527;
      string text12 = @this.programName;
      int textHash12;
      if (text12 == null) {
      textHash12 = 0;
      }
      else {
      textHash12 = ((object)text12).GetHashCode();
      }
      hash = seed12 + (textHash12 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed13 = -1640531527;
      string text13 = @this.projectName;
      int textHash13;
      if (text13 == null) {
      textHash13 = 0;
      }
      else {
      textHash13 = ((object)text13).GetHashCode();
      }
      // projectName is folded in the return expression, which ends the chain.
      return seed13 + (textHash13 + ((int)((uint)hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Comparer-aware bundle equality, starting at programHash. Each test returns false on the
    /// first mismatch, and on a full match EqualBundlesTail goes on with comp. Static string.Equals
    /// treats two nulls as equal and null against non-null as unequal.
    /// </summary>
    internal static bool EqualBundles(DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar) {
      if (string.Equals(@this.programHash, obj.programHash)) {
      // corePlanBytes is tested with comp, so the caller's equality decides how the array contents
      // match.
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, @this.corePlanBytes, obj.corePlanBytes)) {
      if (string.Equals(@this.corePlanSha256, obj.corePlanSha256)) {
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, @this.planBytes, obj.planBytes)) {
      if (string.Equals(@this.loadedArtifactSha256, obj.loadedArtifactSha256)) {
      if (string.Equals(@this.ioBindingSha256, obj.ioBindingSha256)) {
      if (string.Equals(@this.baseIoBindingSha256, obj.baseIoBindingSha256)) {
      if (string.Equals(@this.hmiSchemaSha256, obj.hmiSchemaSha256)) {
      if (string.Equals(@this.bindingDiffJson, obj.bindingDiffJson)) {
      // Every field from programHash to bindingDiffJson matched.
      return DsRtSilsRuntime.EqualBundlesTail(@this, obj, comp, null);
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
    }

    /// <summary>
    /// Second half of the plain equality begun by EqualBundleHeaders. It finishes the SHA-256
    /// strings and bindingDiffJson, then tests the nested plan, IR, lowered bundle and base
    /// runtime, then the plant channel lists, and last the requiresPlantIo flag.
    /// </summary>
    internal static bool EqualBundlePlans(DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle obj, Microsoft.FSharp.Core.Unit unitVar) {
      if (string.Equals(@this.baseIoBindingSha256, obj.baseIoBindingSha256)) {
      if (string.Equals(@this.hmiSchemaSha256, obj.hmiSchemaSha256)) {
      if (string.Equals(@this.bindingDiffJson, obj.bindingDiffJson)) {
      // These instance Equals calls read @this.plan, ir2, lowered and baseRt2, so those four must
      // be non-null on the left-hand bundle.
      if (@this.plan.Equals(obj.plan)) {
      if (@this.ir2.Equals(obj.ir2)) {
      if (@this.lowered.Equals(obj.lowered)) {
      if (@this.baseRt2.Equals(obj.baseRt2)) {
      // The channel lists use F#'s equivalence-relation equality, which compares list elements in
      // order and tuple components one by one.
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Melronor.Ir.PlantPortType, Melronor.Rt.RtHils.RtSlotKind, int, int>>>(@this.inputPlantChannels, obj.inputPlantChannels)) {
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Melronor.Ir.PlantPortType, Melronor.Rt.RtHils.RtSlotKind, int, int, Melronor.Ir.PlantValue>>>(@this.outputPlantChannels, obj.outputPlantChannels)) {
        return @this.requiresPlantIo == obj.requiresPlantIo;
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
    }

    /// <summary>
    /// Entry of the plain bundle equality. It tests the source, SDF and control IR hashes, the
    /// program hash, both plan byte arrays, and the artifact and I/O binding hashes, and goes on to
    /// EqualBundlePlans only when all of them match.
    /// </summary>
    internal static bool EqualBundleHeaders(DsRtSilsRuntime.CompiledSilsRtBundle @this, DsRtSilsRuntime.CompiledSilsRtBundle obj, Microsoft.FSharp.Core.Unit unitVar) {
      if (string.Equals(@this.sourceSha256, obj.sourceSha256)) {
      if (string.Equals(@this.sdfSha256, obj.sdfSha256)) {
      if (string.Equals(@this.controlIrSha256, obj.controlIrSha256)) {
      if (string.Equals(@this.programHash, obj.programHash)) {
      // Byte arrays are compared element by element; arrays of different lengths are unequal.
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(@this.corePlanBytes, obj.corePlanBytes)) {
      if (string.Equals(@this.corePlanSha256, obj.corePlanSha256)) {
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(@this.planBytes, obj.planBytes)) {
      if (string.Equals(@this.loadedArtifactSha256, obj.loadedArtifactSha256)) {
      if (string.Equals(@this.ioBindingSha256, obj.ioBindingSha256)) {
      // The header and blob fields all matched, so the rest is decided by EqualBundlePlans.
      return DsRtSilsRuntime.EqualBundlePlans(@this, obj, null);
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
    }

    /// <summary>
    /// Hashes the run summary from logLines to runId2 with the same mixing step. A bool adds 1 or
    /// 0, an int is added as it is, and a null string adds 0.
    /// </summary>
    internal static int HashRunSummary(System.Collections.IEqualityComparer comp, DsRtSilsRuntime.DsRtSilsRunSummary @this, Microsoft.FSharp.Core.Unit unitVar) {
      int hash = 0;
      hash = -1640531527 + (@this.logLines.GetHashCode(comp) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Text.Json.Nodes.JsonArray>(comp, @this.events) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>>(comp, @this.finalMonitorFrameJson) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>>(comp, @this.extraData) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Text.Json.Nodes.JsonObject>(comp, @this.metrics) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.faultOpt) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.aborted ? 1 : 0) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.hasWarnings ? 1 : 0) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.safeCutoffVerified ? 1 : 0) + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed1 = -1640531527;
      string text1 = @this.errorMessage;
      int textHash1;
      if (text1 == null) {
      textHash1 = 0;
      }
      else {
      textHash1 = ((object)text1).GetHashCode();
      }
      hash = seed1 + (textHash1 + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.completed ? 1 : 0) + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed2 = -1640531527;
      long ticks = @this.elapsedTicks;
      // The 64-bit tick count is folded into 32 bits by XORing its low and high halves. For ticks
      // = 4294967301, the halves are 5 and 1, which gives 4.
      hash = seed2 + (((int)ticks ^ (int)(ticks >> 32)) + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.stepCount + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed3 = -1640531527;
      string text3 = @this.artifactDirectory;
      int textHash3;
      if (text3 == null) {
      textHash3 = 0;
      }
      else {
      textHash3 = ((object)text3).GetHashCode();
      }
      hash = seed3 + (textHash3 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed4 = -1640531527;
      string text4 = @this.loadedArtifactSha256;
      int textHash4;
      if (text4 == null) {
      textHash4 = 0;
      }
      else {
      textHash4 = ((object)text4).GetHashCode();
      }
      hash = seed4 + (textHash4 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed5 = -1640531527;
      string text5 = @this.corePlanSha256;
      int textHash5;
      if (text5 == null) {
      textHash5 = 0;
      }
      else {
      textHash5 = ((object)text5).GetHashCode();
      }
      hash = seed5 + (textHash5 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed6 = -1640531527;
      string text6 = @this.programName;
      int textHash6;
      if (text6 == null) {
      textHash6 = 0;
      }
      else {
      textHash6 = ((object)text6).GetHashCode();
      }
      hash = seed6 + (textHash6 + ((int)((uint)hash << 6) + (hash >> 2)));
      hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.failureReason) + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed7 = -1640531527;
      string text7 = @this.verdict;
      int textHash7;
      if (text7 == null) {
      textHash7 = 0;
      }
      else {
      textHash7 = ((object)text7).GetHashCode();
      }
      hash = seed7 + (textHash7 + ((int)((uint)hash << 6) + (hash >> 2)));
      int seed8 = -1640531527;
      string text8 = @this.runId2;
      int textHash8;
      if (text8 == null) {
      textHash8 = 0;
      }
      else {
      textHash8 = ((object)text8).GetHashCode();
      }
      // runId2 is folded last, in the return expression.
      return seed8 + (textHash8 + ((int)((uint)hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Comparer-aware equality for run summaries. Names, hashes and scalar fields are tested first,
    /// so any mismatch among them returns false before EqualRunSummaryTail is called with comp.
    /// </summary>
    internal static bool EqualRunSummaryCore(DsRtSilsRuntime.DsRtSilsRunSummary @this, DsRtSilsRuntime.DsRtSilsRunSummary obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar) {
      if (string.Equals(@this.programName, obj.programName)) {
      if (string.Equals(@this.corePlanSha256, obj.corePlanSha256)) {
      if (string.Equals(@this.loadedArtifactSha256, obj.loadedArtifactSha256)) {
      if (string.Equals(@this.artifactDirectory, obj.artifactDirectory)) {
      // stepCount and elapsedTicks must match exactly, so two runs with the same identity but
      // different step counts or timing are unequal.
      if (@this.stepCount == obj.stepCount) {
      if (@this.elapsedTicks == obj.elapsedTicks) {
      if (@this.completed == obj.completed) {
      if (string.Equals(@this.errorMessage, obj.errorMessage)) {
      if (@this.safeCutoffVerified == obj.safeCutoffVerified) {
      // All nine leading fields matched, so the decision passes to EqualRunSummaryTail.
      return DsRtSilsRuntime.EqualRunSummaryTail(@this, obj, comp, null);
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
    }

    internal static bool EqualRunSummaryDetails(DsRtSilsRuntime.DsRtSilsRunSummary @this, DsRtSilsRuntime.DsRtSilsRunSummary obj, Microsoft.FSharp.Core.Unit unitVar) {
      // Starts again at errorMessage and safeCutoffVerified, the last two fields that
      // EqualRunSummaryCore tests. It then checks the warning and abort flags, the fault option,
      // the JSON metrics, extra data, monitor frame and events, and finally the log lines.
      if (string.Equals(@this.errorMessage, obj.errorMessage)) {
      if (@this.safeCutoffVerified == obj.safeCutoffVerified) {
      if (@this.hasWarnings == obj.hasWarnings) {
      if (@this.aborted == obj.aborted) {
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(@this.faultOpt, obj.faultOpt)) {
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Text.Json.Nodes.JsonObject>(@this.metrics, obj.metrics)) {
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>>(@this.extraData, obj.extraData)) {
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>>(@this.finalMonitorFrameJson, obj.finalMonitorFrameJson)) {
      if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Text.Json.Nodes.JsonArray>(@this.events, obj.events)) {
        // logLines is compared with equivalence-relation equality as an F# list: same length and
        // equal strings in the same order.
        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<string>>(@this.logLines, obj.logLines);
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
      } else {
      return false;
      }
    }
  }
}
