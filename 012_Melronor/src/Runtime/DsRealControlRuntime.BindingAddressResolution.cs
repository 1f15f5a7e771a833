/*
 * Helpers for the control runtime that build JSON report entries, compute a SHA-256 signature over
 * the bound XGT inputs and outputs, map owner roles to runtime slots, and format, compare and rank
 * scalar values. inspectVirtualControlPlan inspects the plan once through
 * resolveVirtualAddressOverrides to find unbound channels and apply fallback addresses, inspects
 * it again with the result, optionally warms the compiled-bundle cache, and then stamps
 * virtual-run fields onto the plan. The cache's lock, eviction queue and bundle map are exposed as
 * properties over one shared PlantFeatures.BundleCache. The remaining helpers serve session code:
 * pulsing momentary bool slots, per-wid phase and token lookups, and picking a work-watch token.
 */
namespace Melronor.Runtime;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.ArtifactScan;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Codegen.TypedPlcIr;
using static Melronor.Runtime.DsHilsClosedLoop;
using static Melronor.Runtime.XgtFieldbus;

public static partial class DsRealControlRuntime
{
    /// <summary>
    /// Each argument is serialized with its own static type, and the object is appended to the
    /// caller's array, so entries keep the order of the calls.
    /// </summary>
    internal static void AppendDiffEntry<TKind, TPath, TSymbol, TDeclared, TEffective>(JsonArray diffArr, TKind kind, TPath lpath, TSymbol sym, FSharpOption<TDeclared> declOpt, TEffective effStr)
    {
        JsonObject entry = new JsonObject();
        entry["kind"] = JsonSerializer.SerializeToNode<TKind>(kind);
        entry["logicalPath"] = JsonSerializer.SerializeToNode<TPath>(lpath);
        entry["plcSymbol"] = JsonSerializer.SerializeToNode<TSymbol>(sym);
        // A None option is null at runtime, so an absent declared value becomes JSON null rather
        // than a missing key.
        entry["declared"] = declOpt == null ? null : JsonSerializer.SerializeToNode<TDeclared>(declOpt.Value);
        entry["effective"] = JsonSerializer.SerializeToNode<TEffective>(effStr);
        diffArr.Add(entry);
    }

    /// <summary>
    /// The signature text depends on list order, so the same bindings given in a different order
    /// produce a different hash.
    /// </summary>
    internal static string ComputeBindingSignature(RealControlMode mode, List<BoundHardwareInput> boundIns, List<BoundHardwareOutput> boundOuts, string baseIoSha, Unit unitVar)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("MELRONOR_XGT_IO_BINDING_V2|").Append(baseIoSha).Append('|').Append(modeName(mode)).Append('|');
        foreach (BoundHardwareInput input in boundIns)
        {
            // Each input adds only its path, symbol and bank, as in "IN:path=SYM@bank;", so
            // changing an input's data size alone leaves the signature unchanged.
            builder.Append("IN:").Append(input.LogicalPath2).Append('=').Append(input.PlcSymbol2).Append('@').Append(input.AddressValue.bank).Append(';');
        }
        foreach (BoundHardwareOutput output in boundOuts)
        {
            XgtScalarValue scalar = output.SafeScalarStore;
            string valueText;
            if (scalar is XgtScalarValue.XgtIntVal intVal)
            {
                valueText = intVal.item.ToString(CultureInfo.InvariantCulture);
            }
            else if (scalar is XgtScalarValue.XgtRealVal realVal)
            {
                // Reals are hashed by their IEEE bit pattern rather than formatted text, so 1.0f
                // always contributes 1065353216 regardless of culture or rounding.
                valueText = BitConverter.SingleToInt32Bits(realVal.item).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // Any value that is neither int nor real is cast as bool; true contributes "1" and
                // false contributes "0".
                valueText = ((XgtScalarValue.XgtBoolVal)scalar).item ? "1" : "0";
            }
            builder.Append("OUT:").Append(output.LogicalPathStore).Append('=').Append(output.PlcSymbolStore).Append('@').Append(output.AddressStore.bank).Append(':').Append(valueText).Append(';');
        }
        // The whole canonical string is hashed, so a change to the base I/O hash, the mode name or
        // any bound entry changes the result.
        return XilsReceiptContract.sha256Utf8Prefixed(builder.ToString());
    }

    internal static FSharpOption<int> ResolveRoleSlotPrimary(LoweredPlcBundle bundle, CompiledRtBundle baseRt, string wid, string role)
    {
        // Takes the first bundle variable that the matcher accepts, in list order, then looks up
        // its name among bool slots; a miss at either step yields None.
        FSharpOption<PlcVarSpec> match = ListModule.TryFind<PlcVarSpec>(new OwnerRoleMatcher(wid, role), bundle.Variables);
        if (match == null)
        {
            return null;
        }
        else
        {
            PlcVarSpec spec = match.Value;
            return MapModule.TryFind<string, int>(spec.Name, baseRt.boolSlots);
        }
    }

    internal static FSharpOption<int> ResolveRoleSlotSecondary(LoweredPlcBundle bundle, CompiledRtBundle baseRt, string wid, string role)
    {
        // Same shape as the primary lookup, but it uses OwnerRoleFilter and searches the integer
        // slot map instead of the bool one.
        FSharpOption<PlcVarSpec> match = ListModule.TryFind<PlcVarSpec>(new OwnerRoleFilter(wid, role), bundle.Variables);
        if (match == null)
        {
            return null;
        }
        else
        {
            PlcVarSpec spec = match.Value;
            return MapModule.TryFind<string, int>(spec.Name, baseRt.intSlots);
        }
    }

    /// <summary>
    /// Nearest-rank percentile over an ascending array; returns 0 for an empty array, and the rank
    /// is clamped into range.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static long percentile(long[] sorted, double q)
    {
        if (sorted.Length == 0)
        {
            return 0L;
        }
        // For 10 items and q = 0.95, Ceiling(9.5) - 1 gives index 9; q = 0 gives -1, which the
        // next steps raise to index 0.
        int rank = (int)Math.Ceiling(q * sorted.Length) - 1;
        int lastIndex = sorted.Length - 1;
        // A q above 1 produces a rank past the end, which is capped at the last index.
        int upperBounded = lastIndex < rank ? lastIndex : rank;
        return sorted[0 < upperBounded ? upperBounded : 0];
    }

    internal static JsonNode scalarToJson(XgtScalarValue v)
    {
        if (v is XgtScalarValue.XgtIntVal intVal)
        {
            return JsonSerializer.SerializeToNode<int>(intVal.item);
        }
        if (v is XgtScalarValue.XgtRealVal realVal)
        {
            return JsonSerializer.SerializeToNode<float>(realVal.item);
        }
        return JsonSerializer.SerializeToNode<bool>(((XgtScalarValue.XgtBoolVal)v).item);
    }

    /// <summary>
    /// Values of different cases are never equal; reals match within an absolute tolerance of 1e-5,
    /// so 1.000001f equals 1.000002f.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static bool scalarEquals(XgtScalarValue a, XgtScalarValue b)
    {
        if (a is XgtScalarValue.XgtIntVal leftInt)
        {
            return b is XgtScalarValue.XgtIntVal rightInt && leftInt.item == rightInt.item;
        }
        if (a is XgtScalarValue.XgtRealVal leftReal)
        {
            return b is XgtScalarValue.XgtRealVal rightReal && Math.Abs(leftReal.item - rightReal.item) <= 1e-05f;
        }
        XgtScalarValue.XgtBoolVal leftBool = (XgtScalarValue.XgtBoolVal)a;
        return b is XgtScalarValue.XgtBoolVal rightBool && leftBool.item == rightBool.item;
    }

    internal static string scalarToString(XgtScalarValue v)
    {
        if (v is XgtScalarValue.XgtIntVal intVal)
        {
            return intVal.item.ToString(CultureInfo.InvariantCulture);
        }
        if (v is XgtScalarValue.XgtRealVal realVal)
        {
            // "G9" gives enough digits for a float to parse back to the same value.
            return realVal.item.ToString("G9", CultureInfo.InvariantCulture);
        }
        return ((XgtScalarValue.XgtBoolVal)v).item ? "true" : "false";
    }

    internal static FSharpOption<string> ResolveFirstAddressOverride(FSharpMap<string, string> addressOverrides, FSharpList<FSharpOption<string>> candidates)
    {
        // Choose keeps only what AddressCandidates.Instance yields for each candidate; TryPick
        // then returns the first Some that AddressOverrideLookup2 produces, in list order, or
        // None.
        FSharpList<string> present = ListModule.Choose<FSharpOption<string>, string>(AddressCandidates.Instance, candidates);
        return ListModule.TryPick<string, string>(new AddressOverrideLookup2(addressOverrides), present);
    }

    internal static void AppendUnboundEntry<TDirection, TPath, TSymbol, TDataType, TDeclared, TCode, TMessage>(JsonArray unboundArr, TDirection dir, TPath lpath, TSymbol sym, TDataType dt, FSharpOption<TDeclared> declaredOpt, TCode code, TMessage msg)
    {
        JsonObject entry = new JsonObject();
        entry["direction"] = JsonSerializer.SerializeToNode<TDirection>(dir);
        entry["logicalPath"] = JsonSerializer.SerializeToNode<TPath>(lpath);
        entry["plcSymbol"] = JsonSerializer.SerializeToNode<TSymbol>(sym);
        entry["dataType"] = JsonSerializer.SerializeToNode<TDataType>(dt);
        // A None declared address serializes as JSON null, in the same way as the diff entries.
        entry["declaredAddress"] = declaredOpt == null ? null : JsonSerializer.SerializeToNode<TDeclared>(declaredOpt.Value);
        entry["issueCode"] = JsonSerializer.SerializeToNode<TCode>(code);
        entry["issueMessage"] = JsonSerializer.SerializeToNode<TMessage>(msg);
        unboundArr.Add(entry);
    }

    /// <summary>
    /// These three properties share one BundleCache, so any code touching the order queue or the
    /// map should hold this gate.
    /// </summary>
    internal static object compiledBundleCacheGate => PlantFeatures.BundleCache.SyncRoot;

    internal static Queue<string> compiledBundleCacheOrder => PlantFeatures.BundleCache.EvictionQueue;

    internal static Dictionary<string, CompiledRealBundle> compiledBundleCacheMap => PlantFeatures.BundleCache.Bundles;

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
    public static FSharpResult<CompiledRealBundle, Tuple<string, string>> compileRealControlBundleCached(string ds2Source, int scanPeriodMs, FSharpOption<int> maxSampleAgeMsOpt, RealControlMode mode, FSharpMap<string, string> addressOverrides)
    {
        // Any non-empty override map, a sample-age limit, or a blank source bypasses the cache, so
        // cached bundles only ever come from plain default calls.
        if (!addressOverrides.IsEmpty || maxSampleAgeMsOpt != null || string.IsNullOrWhiteSpace(ds2Source))
        {
            return compileRealControlBundle(ds2Source, scanPeriodMs, maxSampleAgeMsOpt, mode, addressOverrides);
        }
        return LookupOrCompileCachedBundle(ds2Source, scanPeriodMs, maxSampleAgeMsOpt, mode, addressOverrides, null);
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static FSharpMap<string, string> resolveVirtualAddressOverrides(string ds2Source, int scanPeriodMs, FSharpMap<string, string> userOverrides)
    {
        FSharpResult<JsonObject, Tuple<string, string>> planResult = inspectRealControlPlan(ds2Source, scanPeriodMs, RealControlMode.RealControl, userOverrides);
        // A non-zero tag is an Error; in that case the caller's overrides pass through unchanged
        // instead of failing.
        if (planResult.Tag != 0)
        {
            return userOverrides;
        }
        else
        {
            JsonObject plan = planResult.ResultValue;
            JsonArray unbound = plan["unboundChannels"] as JsonArray;
            // Fallbacks are applied only when the plan reports at least one unbound channel;
            // otherwise the user map is returned as is.
            if (unbound != null && unbound.Count > 0)
            {
                return ApplyVirtualAddressFallbacks(userOverrides, unbound, null);
            }
            else
            {
                return userOverrides;
            }
        }
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static FSharpResult<JsonObject, Tuple<string, string>> inspectVirtualControlPlan(string ds2Source, int scanPeriodMs, FSharpMap<string, string> addressOverrides)
    {
        FSharpMap<string, string> effectiveOverrides = resolveVirtualAddressOverrides(ds2Source, scanPeriodMs, addressOverrides);
        // The plan is inspected a second time so that the reported bindings reflect the fallback
        // addresses chosen above.
        FSharpResult<JsonObject, Tuple<string, string>> planResult = inspectRealControlPlan(ds2Source, scanPeriodMs, RealControlMode.RealControl, effectiveOverrides);
        if (planResult.Tag != 0)
        {
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(planResult.ErrorValue);
        }
        else
        {
            JsonObject plan = planResult.ResultValue;
            if (effectiveOverrides.IsEmpty)
            {
                // Warm-up runs only without overrides, because cached compiles require them to be
                // empty; the period is clamped to 5..1000, so 2 becomes 5 and 5000 becomes 1000,
                // and the result is discarded.
                int cappedPeriod = scanPeriodMs < 1000 ? scanPeriodMs : 1000;
                int warmPeriod = cappedPeriod < 5 ? 5 : cappedPeriod;
                compileRealControlBundleCached(ds2Source, warmPeriod, null, RealControlMode.RealControl, MapModule.Empty<string, string>());
            }
            // The indexer returns null both for a missing key and for a JSON null, so either case
            // marks both readiness flags false.
            bool artifactLoaded = plan["loadedArtifactSha256"] != null;
            plan["channel"] = JsonSerializer.SerializeToNode<string>("VIRTUAL_KIT");
            plan["executionConfig"] = JsonSerializer.SerializeToNode<string>("PLC_SILS");
            plan["mode"] = JsonSerializer.SerializeToNode<string>("PLC_SILS");
            plan["physicalExecution"] = JsonSerializer.SerializeToNode<string>("NOT_RUN");
            plan["virtualPlantSupported"] = JsonSerializer.SerializeToNode<bool>(true);
            plan["readyForHardware"] = JsonSerializer.SerializeToNode<bool>(artifactLoaded);
            plan["virtualControlReady"] = JsonSerializer.SerializeToNode<bool>(artifactLoaded);
            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(plan);
        }
    }

    internal static void TryAddDiBitPairRule(Xg5000VirtualPlantClient @this, HashSet<string> seenRule, XgtResolvedAddress oa, XgtResolvedAddress ia)
    {
        FSharpOption<int> diIndex = @this.tryExtractDiIndex(ia);
        // Inputs whose DI index falls within 0 to 25 inclusive never get a generated rule.
        bool isReservedDi = diIndex != null && diIndex.Value >= 0 && diIndex.Value <= 25;
        if (isReservedDi)
        {
            return;
        }
        // Both ends must be bit-sized; a word address on either side skips the pair.
        if (!oa.dataSize.Equals(XgtDataSize.XgtBit, LanguagePrimitives.GenericEqualityComparer))
        {
            return;
        }
        if (!ia.dataSize.Equals(XgtDataSize.XgtBit, LanguagePrimitives.GenericEqualityComparer))
        {
            return;
        }
        FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s=true->%s=true"));
        string ruleKey = FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFunc(format), oa.bank, ia.bank);
        // The key has the form "OUTBANK=true->INBANK=true", and HashSet.Add returns false for a
        // repeat, so each bank pair is added to genericRules at most once.
        if (seenRule.Add(ruleKey))
        {
            @this.genericRules.Add(new Tuple<string, bool, string, bool, double>(oa.bank, true, ia.bank, true, 100.0));
        }
    }

    internal static FSharpOption<XgtResolvedAddress> ParseAddressOrLookup(Dictionary<string, XgtResolvedAddress> lookup, FSharpOption<string> rawOpt)
    {
        if (rawOpt == null)
        {
            return null;
        }
        string trimmed = rawOpt.Value.Trim();
        FSharpResult<XgtResolvedAddress, string> parsed = tryParseAddress(trimmed);
        // Tag 1 is the Error case, so any successful parse wins before the lookup table is
        // consulted.
        if (parsed.Tag != 1)
        {
            return FSharpOption<XgtResolvedAddress>.Some(parsed.ResultValue);
        }
        XgtResolvedAddress resolved = null;
        // The fallback lookup uses the trimmed text, so table keys must be stored without
        // surrounding spaces.
        if (lookup.TryGetValue(trimmed, out resolved))
        {
            return FSharpOption<XgtResolvedAddress>.Some(resolved);
        }
        return null;
    }

    internal static bool ListContainsValue<TState>(string value, TState state, FSharpList<string> remaining)
    {
        // An F# list's empty node has a null tail, so the loop stops there; the comparison is
        // ordinal and case-sensitive.
        while (remaining.TailOrNull != null)
        {
            if (string.Equals(value, remaining.HeadOrDefault))
            {
                return true;
            }
            remaining = remaining.TailOrNull;
        }
        return false;
    }

    internal static void PulseMomentaryBoolSlot(RealControlSession @this, string symName)
    {
        // A symbol without a bool slot is silently ignored.
        FSharpOption<int> slot = @this.tryBoolSlot(symName);
        if (slot == null)
        {
            return;
        }
        int slotIndex = slot.Value;
        @this.engine.WriteBoolSlot(slotIndex, true);
        // The slot index is recorded in momentaryClearSlots alongside the true write.
        @this.momentaryClearSlots.Add(slotIndex);
    }

    internal static string GetPhaseOrReady(Dictionary<string, string> phaseByWid, string wid)
    {
        string phase = null;
        // A wid with no recorded phase reads as "Ready".
        if (phaseByWid.TryGetValue(wid, out phase))
        {
            return phase;
        }
        else
        {
            return "Ready";
        }
    }

    internal static int GetEffectiveTokenOrZero(Dictionary<string, int> effTokByWid, string wid)
    {
        int token = 0;
        // TryGetValue leaves the value at 0 on a miss, so both branches agree that an unknown wid
        // has token 0.
        if (effTokByWid.TryGetValue(wid, out token))
        {
            return token;
        }
        else
        {
            return 0;
        }
    }

    internal static bool ListContainsPassiveName<TState>(string passiveSysName, TState state, FSharpList<string> remaining)
    {
        // Same walk as ListContainsValue, comparing against the passive system name.
        while (remaining.TailOrNull != null)
        {
            if (string.Equals(passiveSysName, remaining.HeadOrDefault))
            {
                return true;
            }
            remaining = remaining.TailOrNull;
        }
        return false;
    }

    internal static int FindWorkWatchSlotToken(RealControlSession @this, Dictionary<string, string> phaseByWid, Dictionary<string, int> effTokByWid, string passiveSysName)
    {
        WorkWatchSlots[] works = @this.compiled.works;
        FSharpFunc<WorkWatchSlots, FSharpOption<int>> finder = new ActiveWidTokenFinder(phaseByWid, effTokByWid, passiveSysName);
        // Works are scanned in array order, and the first Some from the finder wins; a found token
        // of 0 cannot be told apart from no match.
        FSharpOption<int> token = ArrayModule.TryPick<WorkWatchSlots, int>(finder, works);
        if (token == null)
        {
            return 0;
        }
        else
        {
            return token.Value;
        }
    }
}
