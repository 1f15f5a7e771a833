/*
 * Analyses and prints the boolean condition trees (CoilCondition) that drive a coil, and gathers
 * per-coil facts into dictionaries the caller owns and passes in. The tree helpers flatten nested
 * groups, detect Raw leaves, prune operands that refer back to the coil or to its mutex partners,
 * and format what is left as text. The other helpers record mutex partners, find sensor input
 * addresses and debounce times through negated contacts, register device actions, and look up the
 * first matching key in an ordered key list.
 */
using System;
using System.Collections.Generic;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Exporters;

public static partial class Ds2V2Emitter
{
    // ---------- common condition helpers ----------

    internal static FSharpList<CoilCondition> flattenAndCond(CoilCondition c) =>
        c is CoilCondition.And a
            ? ListModule.Collect<CoilCondition, CoilCondition>(
                FSharpFunc<CoilCondition, FSharpList<CoilCondition>>.FromConverter(x => flattenAndCond(x)),
                ArrayModule.ToList(a._operands))
            : FSharpList<CoilCondition>.Cons(c, FSharpList<CoilCondition>.Empty);

    /// <summary>
    /// Mirrors flattenAndCond for Or: nested Or groups unroll depth-first into one list, and any
    /// other node stays a single element, e.g. Or[A, Or[B, C], And[D, E]] gives [A, B, C, And[D,
    /// E]].
    /// </summary>
    internal static FSharpList<CoilCondition> flattenOrCond(CoilCondition c) =>
        c is CoilCondition.Or a
            ? ListModule.Collect<CoilCondition, CoilCondition>(
                FSharpFunc<CoilCondition, FSharpList<CoilCondition>>.FromConverter(x => flattenOrCond(x)),
                ArrayModule.ToList(a._operands))
            : FSharpList<CoilCondition>.Cons(c, FSharpList<CoilCondition>.Empty);

    /// <summary>
    /// Looks through Not, And and Or down to the leaves and asks each leaf IsRaw; an And or Or with
    /// no operands counts as false.
    /// </summary>
    internal static bool containsRawCond(CoilCondition c) =>
        c is CoilCondition.Not a ? containsRawCond(a._operand)
        : c is CoilCondition.And a2 ? Array.Exists(a2._operands, containsRawCond)
        : c is CoilCondition.Or a3 ? Array.Exists(a3._operands, containsRawCond)
        : c.IsRaw;

    /// <summary>
    /// Returns null (None) to drop a node and Some to keep or rebuild it. A plain contact is
    /// dropped only when it names the coil itself, while negated contacts are also dropped for
    /// mutex partners and names isOwnFb accepts. Raw and any other unlisted kinds are dropped.
    /// </summary>
    internal static FSharpOption<CoilCondition> stripHoldCond(
        FSharpFunc<string, string> resolveName, HashSet<string> mutexSet,
        FSharpFunc<string, bool> isOwnFb, string coilRaw, string coilSym, CoilCondition c)
    {
        if (c is CoilCondition.Var a)
        {
            string w = a._name;
            // ReferencesCoil only matches Var nodes, so the name is wrapped in a fresh Var before
            // the check.
            if (ReferencesCoil(resolveName, coilRaw, coilSym, CoilCondition.NewVar(w)))
                return null;
            return FSharpOption<CoilCondition>.Some(CoilCondition.NewVar(w));
        }
        else if (c is CoilCondition.NegVar a2)
        {
            string w2 = a2._name;
            // A negated contact on the coil, on a mutex partner or on a name isOwnFb accepts is
            // removed from the condition.
            if (ReferencesCoil(resolveName, coilRaw, coilSym, CoilCondition.NewVar(w2)) ||
                IsMutexPartner(resolveName, mutexSet, w2) || isOwnFb.Invoke(w2))
                return null;
            return FSharpOption<CoilCondition>.Some(CoilCondition.NewNegVar(w2));
        }
        else if (c is CoilCondition.Not { _operand: CoilCondition.Var v })
        {
            // Not(Var) gets the same checks as NegVar but keeps its Not(Var) shape in the result.
            string w = v._name;
            if (ReferencesCoil(resolveName, coilRaw, coilSym, CoilCondition.NewVar(w)) ||
                IsMutexPartner(resolveName, mutexSet, w) || isOwnFb.Invoke(w))
                return null;
            return FSharpOption<CoilCondition>.Some(CoilCondition.NewNot(CoilCondition.NewVar(w)));
        }
        else if (c is CoilCondition.Not a3)
        {
            CoilCondition d = a3._operand;
            // If the inner operand is pruned away, the whole Not goes too, so no empty negation is
            // left behind.
            FSharpOption<CoilCondition> d2 = stripHoldCond(resolveName, mutexSet, isOwnFb, coilRaw, coilSym, d);
            if (d2 == null)
                return null;
            var d3 = d2;
            CoilCondition d4 = d3.Value;
            return FSharpOption<CoilCondition>.Some(CoilCondition.NewNot(d4));
        }
        else if (c is CoilCondition.And a4)
        {
            CoilCondition[] e = a4._operands;
            CoilCondition[] e2 = ArrayModule.Choose<CoilCondition, CoilCondition>(
                FSharpFunc<CoilCondition, FSharpOption<CoilCondition>>.FromConverter(
                    x => stripHoldCond(resolveName, mutexSet, isOwnFb, coilRaw, coilSym, x)), e);
            // An And whose operands are all pruned vanishes, and a single survivor is unwrapped,
            // e.g. And[coil, NegVar X] becomes NegVar X.
            if (e2.Length == 0)
                return null;
            if (e2.Length == 1)
                return FSharpOption<CoilCondition>.Some(e2[^1]);
            return FSharpOption<CoilCondition>.Some(CoilCondition.NewAnd(e2));
        }
        else if (c is CoilCondition.Or a5)
        {
            CoilCondition[] e = a5._operands;
            CoilCondition[] e2 = ArrayModule.Choose<CoilCondition, CoilCondition>(
                FSharpFunc<CoilCondition, FSharpOption<CoilCondition>>.FromConverter(
                    x => stripHoldCond(resolveName, mutexSet, isOwnFb, coilRaw, coilSym, x)), e);
            // Same collapsing as the And branch: no survivors gives None, and one survivor is
            // returned bare instead of as a one-item Or.
            if (e2.Length == 0)
                return null;
            if (e2.Length == 1)
                return FSharpOption<CoilCondition>.Some(e2[^1]);
            return FSharpOption<CoilCondition>.Some(CoilCondition.NewOr(e2));
        }
        else if (c is CoilCondition.Rising a6)
        {
            // Edge contacts are kept as they are, with no check against the coil or its mutex
            // partners.
            string w = a6._name;
            return FSharpOption<CoilCondition>.Some(CoilCondition.NewRising(w));
        }
        else if (c is CoilCondition.Falling a7)
        {
            string w = a7._name;
            return FSharpOption<CoilCondition>.Some(CoilCondition.NewFalling(w));
        }
        // Raw and any other unlisted kind give None, so the And or Or branches above leave it out.
        return null;
    }

    /// <summary>
    /// Renders a condition as text such as "A AND NOT B". An Or group inside an And is wrapped in
    /// parentheses, so "A OR B" inside an And prints as "X AND (A OR B)".
    /// </summary>
    internal static FSharpOption<string> formatCoilCondition(FSharpFunc<string, string> resolveRef, CoilCondition c)
    {
        // A None result means nothing printable is left; the And and Or branches skip such
        // operands.
        if (c is CoilCondition.Var a)
        {
            string e = a._name;
            return FSharpOption<string>.Some(resolveRef.Invoke(e));
        }
        else if (c is CoilCondition.NegVar a2)
        {
            string e = a2._name;
            return FSharpOption<string>.Some("NOT " + resolveRef.Invoke(e));
        }
        else if (c is CoilCondition.Not { _operand: CoilCondition.Var v })
        {
            string e = v._name;
            return FSharpOption<string>.Some("NOT " + resolveRef.Invoke(e));
        }
        else if (c is CoilCondition.Not a3)
        {
            // A general Not adds parentheses, e.g. Not(And[A, B]) prints as "NOT (A AND B)".
            CoilCondition d = a3._operand;
            FSharpOption<string> d2 = formatCoilCondition(resolveRef, d);
            if (d2 == null)
                return null;
            var d3 = d2;
            string e = d3.Value;
            return FSharpOption<string>.Some("NOT (" + e + ")");
        }
        else if (c is CoilCondition.And a4)
        {
            CoilCondition[] e = a4._operands;
            // And operands go through ParenWrapFormatterTag5, while the Or branch below formats
            // its operands directly with no wrapping.
            string[] s = ArrayModule.Choose<CoilCondition, string>(new ParenWrapFormatterTag5(resolveRef), e);
            // Operands that give None are skipped, so And[A, Raw] prints as just "A", and one
            // surviving operand is printed without a joiner.
            if (s.Length == 0)
                return null;
            if (s.Length == 1)
                return FSharpOption<string>.Some(s[^1]);
            return FSharpOption<string>.Some(string.Join(" AND ", s));
        }
        else if (c is CoilCondition.Or a5)
        {
            CoilCondition[] e = a5._operands;
            string[] s = ArrayModule.Choose<CoilCondition, string>(
                FSharpFunc<CoilCondition, FSharpOption<string>>.FromConverter(x => formatCoilCondition(resolveRef, x)), e);
            if (s.Length == 0)
                return null;
            if (s.Length == 1)
                return FSharpOption<string>.Some(s[^1]);
            return FSharpOption<string>.Some(string.Join(" OR ", s));
        }
        else if (c is CoilCondition.Rising a6)
        {
            // Rising prints as the bare name and Falling as "NOT name", so the text no longer says
            // the contact is an edge.
            string e = a6._name;
            return FSharpOption<string>.Some(resolveRef.Invoke(e));
        }
        else if (c is CoilCondition.Falling a7)
        {
            string e = a7._name;
            return FSharpOption<string>.Some("NOT " + resolveRef.Invoke(e));
        }
        return null;
    }

    // ---------- mutex / busy-off tracking helpers ----------

    internal static void AddMutexPartner(
        Dictionary<string, HashSet<string>> mutexPartners, string a, string b)
    {
        // Records the link in one direction only, b under a; a symmetric link needs a second call
        // with the arguments swapped. A repeated b is ignored, and the inner set ignores case.
        HashSet<string> k = null;
        if (!mutexPartners.TryGetValue(a, out k))
        {
            k = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            mutexPartners[a] = k;
        }
        k.Add(b);
    }

    /// <summary>
    /// Scans actionPairMap for (a1, a2) in either order, ignoring case, and stops at the first hit.
    /// A null map throws ArgumentNullException.
    /// </summary>
    internal static bool IsActionPair(string a1, string a2)
    {
        bool d2 = false;
        Tuple<string, string>[] arr = actionPairMap;
        if (arr == null)
            throw new ArgumentNullException("array");
        for (int i = 0; !d2 && i < arr.Length; i++)
        {
            var (v1, v2) = arr[i];
            bool c = (a1.Equals(v1, StringComparison.OrdinalIgnoreCase) && a2.Equals(v2, StringComparison.OrdinalIgnoreCase))
                ? true : (a1.Equals(v2, StringComparison.OrdinalIgnoreCase) && a2.Equals(v1, StringComparison.OrdinalIgnoreCase));
            d2 = c;
        }
        return d2;
    }

    /// <summary>
    /// Only Var nodes can match. The raw name is compared with both coilRaw and coilSym, but the
    /// resolved name only with coilSym. Example: with coilRaw "M100" and coilSym "Motor", Var
    /// "m100" matches, and so does a Var that resolveName maps to "motor".
    /// </summary>
    internal static bool ReferencesCoil(
        FSharpFunc<string, string> resolveName, string coilRaw, string coilSym, CoilCondition c)
    {
        if (c is CoilCondition.Var a)
        {
            string variableName = a._name;
            string a2 = resolveName.Invoke(variableName);
            // Direct name match OR resolved-name match.
            return variableName.Equals(coilRaw, StringComparison.OrdinalIgnoreCase) ||
                   variableName.Equals(coilSym, StringComparison.OrdinalIgnoreCase) ||
                   a2.Equals(coilSym, StringComparison.OrdinalIgnoreCase);
        }
        return false;
    }

    /// <summary>
    /// Tries the name as given first, then its resolved form, and returns v unchanged when neither
    /// is an alias key.
    /// </summary>
    internal static string ResolveTonSensorAlias(
        FSharpFunc<string, string> resolveName, Dictionary<string, string> tonSensorAlias, string v)
    {
        string a = "";
        if (tonSensorAlias.TryGetValue(v, out a))
            return a;
        if (tonSensorAlias.TryGetValue(resolveName.Invoke(v), out a))
            return a;
        return v;
    }

    /// <summary>
    /// Walks the tree for negated contacts only, NegVar or Not(Var). Each one that
    /// IsPairedCandidate accepts is resolved to an input tag, and the tag's address, along with any
    /// positive debounce time, is recorded for the coil. Plain Var, Rising, Falling and Raw leaves
    /// add nothing.
    /// </summary>
    internal static void CollectSensorDebounce(
        FSharpFunc<string, string> resolveName,
        Dictionary<string, string> inPairByOut,
        Dictionary<string, NormalizedTag> tagByKey,
        Dictionary<string, string> discoveredInByCoil,
        Dictionary<string, int> sensorDebounceMs,
        Dictionary<string, string> tonSensorAlias,
        string coilRaw, string coilSym, CoilCondition c)
    {
        string a2;
        // The loop strips layers of Not that do not wrap a Var directly, so Not(Not(Var X)) ends
        // at X without a recursive call.
        while (true)
        {
            if (c is CoilCondition.NegVar negVar)
            {
                a2 = negVar._name;
                break;
            }
            if (c is CoilCondition.Not notCond)
            {
                if (notCond._operand is CoilCondition.Var nv)
                {
                    a2 = nv._name;
                    break;
                }
                c = notCond._operand;
                continue;
            }
            if (c is CoilCondition.Or orCond)
            {
                foreach (CoilCondition operand in orCond._operands)
                    CollectSensorDebounce(resolveName, inPairByOut, tagByKey, discoveredInByCoil, sensorDebounceMs,
                        tonSensorAlias, coilRaw, coilSym, operand);
                return;
            }
            if (c is CoilCondition.And andCond)
            {
                foreach (CoilCondition operand in andCond._operands)
                    CollectSensorDebounce(resolveName, inPairByOut, tagByKey, discoveredInByCoil, sensorDebounceMs,
                        tonSensorAlias, coilRaw, coilSym, operand);
                return;
            }
            return;
        }

        if (!IsPairedCandidate(resolveName, inPairByOut, tagByKey, tonSensorAlias, coilRaw, a2))
            return;

        string d = ResolveTonSensorAlias(resolveName, tonSensorAlias, a2);
        string e = resolveName.Invoke(d);
        // Looks up the tag by the resolved alias first, then by the alias name itself.
        FSharpOption<NormalizedTag> s1 = resolveTagInfo(tagByKey, e);
        FSharpOption<NormalizedTag> f = s1 != null ? s1 : resolveTagInfo(tagByKey, d);
        if (f != null)
        {
            FSharpOption<NormalizedTag> g = f;
            NormalizedTag h = g.Value;
            IoKind i = h.ioKind;
            IoKind j = IoKind.In;
            // Only input tags with a non-blank address are recorded.
            if (i.Equals(j, LanguagePrimitives.GenericEqualityComparer) &&
                !string.IsNullOrWhiteSpace(h.address))
            {
                // TryAdd keeps the first address seen for each key; when coilRaw equals coilSym
                // the second call does nothing.
                bool k = discoveredInByCoil.TryAdd(coilRaw, h.address);
                k = discoveredInByCoil.TryAdd(coilSym, h.address);
                int l = 0;
                // Keys are tried in order: original name, alias, resolved alias. A key found with
                // value 0 ends the search, because || stops there and the l > 0 test then fails.
                if ((sensorDebounceMs.TryGetValue(a2, out l) ||
                     sensorDebounceMs.TryGetValue(d, out l) ||
                     sensorDebounceMs.TryGetValue(e, out l)) && l > 0)
                {
                    int m = l;
                    // Keeps the larger time per address, e.g. a stored 20 and a found 50 give 50.
                    sensorDebounceMs[h.address] = Math.Max(m, sensorDebounceMs.TryGetValue(h.address, out int p) ? p : 0);
                }
            }
        }
    }

    /// <summary>Resolves a sensor key through the TON sensor alias map.</summary>
    internal static string ResolveTonSensorKey(
        FSharpFunc<string, string> resolveName, Dictionary<string, string> tonSensorAlias, string k)
    {
        string a = "";
        if (tonSensorAlias.TryGetValue(k, out a))
            return a;
        if (tonSensorAlias.TryGetValue(resolveName.Invoke(k), out a))
            return a;
        return k;
    }

    /// <summary>
    /// Returns the value of the first key, in list order, found in mergedDurations, even when that
    /// value is zero or negative; an empty list gives None.
    /// </summary>
    internal static FSharpOption<int> FindFirstDuration(
        Dictionary<string, int> mergedDurations, FSharpList<string> keys)
    {
        return ListModule.TryPick<string, int>(
            FSharpFunc<string, FSharpOption<int>>.FromConverter(
                key => mergedDurations.TryGetValue(key, out int a) ? FSharpOption<int>.Some(a) : null), keys);
    }

    internal static FSharpOption<int> FindFirstDebounce(
        FSharpFunc<string, string> resolveName, Dictionary<string, string> tonSensorAlias,
        Dictionary<string, int> sensorDebounceMs, FSharpList<string> keys)
    {
        // Each key is tried directly and then through the alias map, and a non-positive result
        // moves the search to the next key. A direct hit of 0 skips the alias try for that key.
        return ListModule.TryPick<string, int>(FSharpFunc<string, FSharpOption<int>>.FromConverter(k =>
        {
            int a = (sensorDebounceMs.TryGetValue(k, out int d) ||
                     sensorDebounceMs.TryGetValue(ResolveTonSensorKey(resolveName, tonSensorAlias, k), out d))
                        ? d
                        : 0;
            return a > 0 ? FSharpOption<int>.Some(a) : null;
        }), keys);
    }

    /// <summary>
    /// devMap is keyed by the sanitized device ident, so two raw names that sanitize alike share
    /// one plan. A new plan gets a name from allocUnique over usedSystems and is added to both
    /// devMap and devices.
    /// </summary>
    internal static Tuple<string, string> RegisterDeviceAction(
        HashSet<string> usedSystems, List<DevicePlan> devices,
        Dictionary<string, DevicePlan> devMap, string rawDev, string apiName)
    {
        string c = safeIdent("Dev", rawDev);
        DevicePlan d = null;
        if (!devMap.TryGetValue(c, out d))
        {
            string c2 = allocUnique(usedSystems, c);
            d = new DevicePlan(c2, new List<string>(), null);
            devMap[c] = d;
            devices.Add(d);
        }
        string apiSan = safeIdent("Act", apiName);
        // API idents are kept unique per device with an exact ordinal match, so names differing
        // only in case are both stored.
        if (!d.apis.Exists(v => v.Equals(apiSan, StringComparison.Ordinal)))
        {
            d.apis.Add(apiSan);
        }
        return new Tuple<string, string>(d.name, apiSan);
    }

    /// <summary>
    /// Returns the info for the first key, in list order, present in coilInfoByKey, or None when no
    /// key matches.
    /// </summary>
    internal static FSharpOption<RevIdeaCoilInfo> FindCoilInfo(
        Dictionary<string, RevIdeaCoilInfo> coilInfoByKey, FSharpList<string> keys)
    {
        return ListModule.TryPick<string, RevIdeaCoilInfo>(
            FSharpFunc<string, FSharpOption<RevIdeaCoilInfo>>.FromConverter(
                k => coilInfoByKey.TryGetValue(k, out var method) ? FSharpOption<RevIdeaCoilInfo>.Some(method) : null), keys);
    }
}
