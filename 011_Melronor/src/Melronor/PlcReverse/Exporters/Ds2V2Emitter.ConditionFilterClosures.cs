/*
 * Supplies small function objects for F# list, array and option helpers in the ds2 v2 emitter;
 * each one takes its context through the constructor and applies it on every Invoke call. Most of
 * them pass that context, plus the call's argument, on to a static Ds2V2Emitter routine. The
 * condition closures keep, drop or rewrite coil conditions: self-referencing OR groups, hold terms
 * and completion sensors that are already in sequence. The key lookups return an F# option, where
 * null means None, for blank or missing keys. ObservedNameResolver writes to lists and
 * dictionaries that its caller also holds, so the first call for a symbol creates an observe entry
 * and later calls reuse the cached name. The diagnostic closures select diagnostics by severity or
 * code and format them as text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Melronor.Core;
using Melronor.PlcReverse;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Exporters
{
    public static partial class Ds2V2Emitter
    {
        // -- helpers --------------------------------------------------------
        internal sealed class CandidateMatchFilter : FSharpFunc<string, bool>
        {
            /// <summary>
            /// These five fields are passed unchanged to IsPairedCandidate on every call. The
            /// dictionaries are held by reference, so changes that the owner makes after
            /// construction are seen by later calls.
            /// </summary>
            public FSharpFunc<string, string> resolveName;

            public Dictionary<string, string> inPairByOut;

            public Dictionary<string, NormalizedTag> tagByKey;

            public Dictionary<string, string> tonSensorAlias;

            public string coilRaw;

            [DebuggerNonUserCode]
            internal CandidateMatchFilter(FSharpFunc<string, string> resolveName, Dictionary<string, string> inPairByOut, Dictionary<string, NormalizedTag> tagByKey, Dictionary<string, string> tonSensorAlias, string coilRaw)
            {
                this.resolveName = resolveName;
                this.inPairByOut = inPairByOut;
                this.tagByKey = tagByKey;
                this.tonSensorAlias = tonSensorAlias;
                this.coilRaw = coilRaw;
            }

            /// <summary>
            /// Exposes IsPairedCandidate as a one-argument predicate, with the candidate name as
            /// its last argument. One instance can then test many candidates against the same coil.
            /// </summary>
            public override bool Invoke(string cand)
            {
                return Ds2V2Emitter.IsPairedCandidate(resolveName, inPairByOut, tagByKey, tonSensorAlias, coilRaw, cand);
            }
        }

        /// <summary>
        /// Predicate that is true only for a condition that splits into two or more OR
        /// alternatives, at least one of which satisfies isSelfVar.
        /// </summary>
        internal sealed class OrGroupSelfReferenceCheck : FSharpFunc<CoilCondition, bool>
        {
            public FSharpFunc<CoilCondition, bool> isSelfVar;

            [DebuggerNonUserCode]
            internal OrGroupSelfReferenceCheck(FSharpFunc<CoilCondition, bool> isSelfVar)
            {
                this.isSelfVar = isSelfVar;
            }

            public override bool Invoke(CoilCondition conj)
            {
                FSharpList<CoilCondition> alternatives = Ds2V2Emitter.flattenOrCond(conj);
                // When flattenOrCond yields fewer than two alternatives, the result is false even
                // if that single term satisfies isSelfVar. For example, [A; Self] has length 2 and
                // Exists returns true, but [Self] alone returns false.
                if (alternatives.Length >= 2)
                {
                    return ListModule.Exists<CoilCondition>(isSelfVar, alternatives);
                }
                return false;
            }
        }

        /// <summary>
        /// Keeps only conditions that do not mention the coil, by raw name or by symbol, by
        /// negating ReferencesCoil. It is suited to filters that remove self-references from a
        /// coil's own condition list.
        /// </summary>
        internal sealed class NotCoilMatchFilter : FSharpFunc<CoilCondition, bool>
        {
            public FSharpFunc<string, string> resolveName;

            public string coilRaw;

            public string coilSym;

            [DebuggerNonUserCode]
            internal NotCoilMatchFilter(FSharpFunc<string, string> resolveName, string coilRaw, string coilSym)
            {
                this.resolveName = resolveName;
                this.coilRaw = coilRaw;
                this.coilSym = coilSym;
            }

            public override bool Invoke(CoilCondition x)
            {
                // ReferencesCoil receives resolveName first and the condition last, so the raw and
                // symbolic coil names are compared under the same name resolution.
                return !Ds2V2Emitter.ReferencesCoil(resolveName, coilRaw, coilSym, x);
            }
        }

        /// <summary>
        /// Stateless projection from an (index, condition) pair to its condition. It has no fields,
        /// so the single shared Instance is enough.
        /// </summary>
        internal sealed class SecondItemSelector : FSharpFunc<Tuple<int, CoilCondition>, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal SecondItemSelector()
            {
            }

            public override CoilCondition Invoke(Tuple<int, CoilCondition> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly SecondItemSelector Instance = new SecondItemSelector();
        }

        /// <summary>
        /// Predicate over (index, condition) pairs that removes the one entry whose index equals
        /// idx. Its input type is the same as SecondItemSelector's, so a filter by this class can
        /// be followed by a map to bare conditions.
        /// </summary>
        internal sealed class IndexExclusionFilter : FSharpFunc<Tuple<int, CoilCondition>, bool>
        {
            public int idx;

            [DebuggerNonUserCode]
            internal IndexExclusionFilter(int idx)
            {
                this.idx = idx;
            }

            public override bool Invoke(Tuple<int, CoilCondition> tupledArg)
            {
                // For example, with idx = 2 and pairs (0,a), (1,b), (2,c), only (2,c) returns
                // false, so a and b survive. If idx matches no index, every pair is kept.
                if (tupledArg.Item1 != idx)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Option-returning mapper for use with choose. Per the F# option type, None (null) drops
        /// the condition and Some keeps the condition that stripHoldCond returns.
        /// </summary>
        internal sealed class HoldConditionStripper : FSharpFunc<CoilCondition, FSharpOption<CoilCondition>>
        {
            public FSharpFunc<string, string> resolveName;

            public string coilRaw;

            public string coilSym;

            public HashSet<string> mutexSet;

            public FSharpFunc<string, bool> isOwnFbWithAlias;

            [DebuggerNonUserCode]
            internal HoldConditionStripper(FSharpFunc<string, string> resolveName, string coilRaw, string coilSym, HashSet<string> mutexSet, FSharpFunc<string, bool> isOwnFbWithAlias)
            {
                this.resolveName = resolveName;
                this.coilRaw = coilRaw;
                this.coilSym = coilSym;
                this.mutexSet = mutexSet;
                this.isOwnFbWithAlias = isOwnFbWithAlias;
            }

            public override FSharpOption<CoilCondition> Invoke(CoilCondition c)
            {
                // stripHoldCond takes mutexSet and isOwnFbWithAlias before coilRaw and coilSym,
                // which is a different order from this constructor. Keep the two orders matched
                // when editing either signature.
                return Ds2V2Emitter.stripHoldCond(resolveName, mutexSet, isOwnFbWithAlias, coilRaw, coilSym, c);
            }
        }

        /// <summary>
        /// Holds the same five captures as HoldConditionStripper and calls stripHoldCond with them
        /// in the same order, so the two classes give the same result for the same inputs.
        /// </summary>
        internal sealed class HoldConditionPruner : FSharpFunc<CoilCondition, FSharpOption<CoilCondition>>
        {
            public FSharpFunc<string, string> resolveName;

            public string coilRaw;

            public string coilSym;

            public HashSet<string> mutexSet;

            public FSharpFunc<string, bool> isOwnFbWithAlias;

            [DebuggerNonUserCode]
            internal HoldConditionPruner(FSharpFunc<string, string> resolveName, string coilRaw, string coilSym, HashSet<string> mutexSet, FSharpFunc<string, bool> isOwnFbWithAlias)
            {
                this.resolveName = resolveName;
                this.coilRaw = coilRaw;
                this.coilSym = coilSym;
                this.mutexSet = mutexSet;
                this.isOwnFbWithAlias = isOwnFbWithAlias;
            }

            public override FSharpOption<CoilCondition> Invoke(CoilCondition c)
            {
                // The return value follows the choose convention: null means the condition is
                // dropped, and Some means it is kept, possibly rewritten.
                return Ds2V2Emitter.stripHoldCond(resolveName, mutexSet, isOwnFbWithAlias, coilRaw, coilSym, c);
            }
        }

        /// <summary>
        /// Turns a duration dictionary into an option-returning lookup that reports only positive
        /// durations.
        /// </summary>
        internal sealed class MergedDurationLookup : FSharpFunc<string, FSharpOption<int>>
        {
            public Dictionary<string, int> mergedDurations;

            [DebuggerNonUserCode]
            internal MergedDurationLookup(Dictionary<string, int> mergedDurations)
            {
                this.mergedDurations = mergedDurations;
            }

            public override FSharpOption<int> Invoke(string k)
            {
                int duration = 0;
                // A blank key returns None without touching the dictionary. A missing key and a
                // stored duration of zero or less both return None. For example, a value of 0
                // gives None and a value of 500 gives Some 500.
                if (!string.IsNullOrWhiteSpace(k) && mergedDurations.TryGetValue(k, out duration) && duration > 0)
                {
                    return FSharpOption<int>.Some(duration);
                }
                return null;
            }
        }

        /// <summary>
        /// Looks up a sensor's debounce time under three key forms and returns the first positive
        /// value found, or None.
        /// </summary>
        internal sealed class SensorDebounceLookup : FSharpFunc<string, FSharpOption<int>>
        {
            public FSharpFunc<string, string> resolveName;

            /// <summary>
            /// This attribute only hides the field from debugger views and has no effect on
            /// lookups.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, string> tonSensorAlias;

            public Dictionary<string, int> sensorDebounceMs;

            [DebuggerNonUserCode]
            internal SensorDebounceLookup(FSharpFunc<string, string> resolveName, Dictionary<string, string> tonSensorAlias, Dictionary<string, int> sensorDebounceMs)
            {
                this.resolveName = resolveName;
                this.tonSensorAlias = tonSensorAlias;
                this.sensorDebounceMs = sensorDebounceMs;
            }

            public override FSharpOption<int> Invoke(string k)
            {
                // Null or blank keys yield None before any alias rvelteria runs.
                if (string.IsNullOrWhiteSpace(k))
                {
                    return null;
                }
                // Two derived keys are computed: the alias-resolved key, and that key passed
                // through resolveName again. Probes then run in the order raw, alias, resolved.
                string key = Ds2V2Emitter.ResolveTonSensorKey(resolveName, tonSensorAlias, k);
                string key2 = resolveName.Invoke(key);
                int value = 0;
                // An entry of zero or less does not count as a hit, so the lookup moves on to the
                // next key form. For example, if the raw key maps to 0 and the alias key maps to
                // 200, the result is Some 200.
                if (sensorDebounceMs.TryGetValue(k, out value) && value > 0)
                {
                    return FSharpOption<int>.Some(value);
                }
                if (sensorDebounceMs.TryGetValue(key, out value) && value > 0)
                {
                    return FSharpOption<int>.Some(value);
                }
                if (sensorDebounceMs.TryGetValue(key2, out value) && value > 0)
                {
                    return FSharpOption<int>.Some(value);
                }
                // None is returned only when all three key forms miss or hold non-positive values.
                return null;
            }
        }

        /// <summary>
        /// Unlike the other classes here, this is not an FSharpFunc, so it cannot be passed
        /// straight to ListModule functions; its Invoke has to be called directly.
        /// </summary>
        internal sealed class SafeApiMatcher
        {
            public string safeApi;

            public SafeApiMatcher(string safeApi)
            {
                this.safeApi = safeApi;
            }

            internal bool Invoke(string x)
            {
                // The comparison ignores case under ordinal rules, so "Api" matches "API". A null
                // x would throw, because Equals is called on x itself.
                return x.Equals(safeApi, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Wraps the coil info dictionary as an option-returning lookup. Blank keys and missing
        /// keys both return None.
        /// </summary>
        internal sealed class CoilInfoLookup : FSharpFunc<string, FSharpOption<Ds2V2Emitter.RevIdeaCoilInfo>>
        {
            public Dictionary<string, Ds2V2Emitter.RevIdeaCoilInfo> coilInfoByKey;

            [DebuggerNonUserCode]
            internal CoilInfoLookup(Dictionary<string, Ds2V2Emitter.RevIdeaCoilInfo> coilInfoByKey)
            {
                this.coilInfoByKey = coilInfoByKey;
            }

            public override FSharpOption<Ds2V2Emitter.RevIdeaCoilInfo> Invoke(string k)
            {
                Ds2V2Emitter.RevIdeaCoilInfo value = null;
                if (!string.IsNullOrWhiteSpace(k) && coilInfoByKey.TryGetValue(k, out value))
                {
                    return FSharpOption<Ds2V2Emitter.RevIdeaCoilInfo>.Some(value);
                }
                return null;
            }
        }

        internal sealed class CsvRowCapPresentFilter : FSharpFunc<Ds2CsvEmitter.CsvRow, bool>
        {
            [DebuggerNonUserCode]
            internal CsvRowCapPresentFilter()
            {
            }

            /// <summary>
            /// Keeps rows whose rowApi is anything other than exactly "-" under an ordinal,
            /// case-sensitive comparison, so a null rowApi is also kept.
            /// </summary>
            public override bool Invoke(Ds2CsvEmitter.CsvRow r)
            {
                return !string.Equals(r.rowApi, "-");
            }

            internal static readonly CsvRowCapPresentFilter Instance = new CsvRowCapPresentFilter();
        }

        /// <summary>
        /// Predicate that keeps tags whose ioKind is Out or In. Every other IoKind value is
        /// rejected.
        /// </summary>
        internal sealed class IsOutOrInTagFilter : FSharpFunc<NormalizedTag, bool>
        {
            [DebuggerNonUserCode]
            internal IsOutOrInTagFilter()
            {
            }

            public override bool Invoke(NormalizedTag t)
            {
                IoKind act = t.ioKind;
                // ioKind is compared with F# generic equality. Out short-circuits to true, and
                // otherwise a second comparison against In decides the result.
                if (!act.Equals(IoKind.Out, LanguagePrimitives.GenericEqualityComparer))
                {
                    act = t.ioKind;
                    return act.Equals(IoKind.In, LanguagePrimitives.GenericEqualityComparer);
                }
                return true;
            }

            internal static readonly IsOutOrInTagFilter Instance = new IsOutOrInTagFilter();
        }

        internal sealed class IsOutTagFilter : FSharpFunc<NormalizedTag, bool>
        {
            [DebuggerNonUserCode]
            internal IsOutTagFilter()
            {
            }

            public override bool Invoke(NormalizedTag t)
            {
                IoKind act = t.ioKind;
                // Unlike IsOutOrInTagFilter, this accepts only Out, so In tags are rejected.
                return act.Equals(IoKind.Out, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly IsOutTagFilter Instance = new IsOutTagFilter();
        }

        /// <summary>
        /// Maps a raw variable to the name of an observe member. It tries the cached names first,
        /// then tag metadata, and only then falls back to ResolveSignalOperand. It adds to the
        /// shared observes list and name caches, so calls for the same symbol return a stable name.
        /// </summary>
        internal sealed class ObservedNameResolver : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> resolveName;

            public List<string> warnings;

            public Dictionary<string, NormalizedTag> tagByKey;

            public Dictionary<string, string> tonSensorAlias;

            public Dictionary<string, int> sensorDebounceMs;

            /// <summary>
            /// Member names already taken. allocUnique checks new observe names against this set so
            /// that they do not clash.
            /// </summary>
            public HashSet<string> usedCtrlMembers;

            public Dictionary<string, string> completionWorkBySensor;

            /// <summary>
            /// Each tuple is the member name, the tag address, a flag that is always false when
            /// added here, and an optional debounce time, as built in Invoke.
            /// </summary>
            public List<Tuple<string, string, bool, FSharpOption<int>>> observes;

            public List<Tuple<string, string>> observeAliases;

            /// <summary>
            /// Records the address of each observe entry that this resolver creates.
            /// </summary>
            public HashSet<string> obsAddrsSeen;

            /// <summary>
            /// Cache from any key form (raw, alias, resolved or address) to an observe name. It is
            /// read first on every call and written whenever a name is found or created.
            /// </summary>
            public Dictionary<string, string> obsNameBySymbol;

            public List<string> guardVars;

            public Dictionary<string, string> guardVarBySymbol;

            [DebuggerNonUserCode]
            internal ObservedNameResolver(FSharpFunc<string, string> resolveName, List<string> warnings, Dictionary<string, NormalizedTag> tagByKey, Dictionary<string, string> tonSensorAlias, Dictionary<string, int> sensorDebounceMs, HashSet<string> usedCtrlMembers, Dictionary<string, string> completionWorkBySensor, List<Tuple<string, string, bool, FSharpOption<int>>> observes, List<Tuple<string, string>> observeAliases, HashSet<string> obsAddrsSeen, Dictionary<string, string> obsNameBySymbol, List<string> guardVars, Dictionary<string, string> guardVarBySymbol)
            {
                this.resolveName = resolveName;
                this.warnings = warnings;
                this.tagByKey = tagByKey;
                this.tonSensorAlias = tonSensorAlias;
                this.sensorDebounceMs = sensorDebounceMs;
                this.usedCtrlMembers = usedCtrlMembers;
                this.completionWorkBySensor = completionWorkBySensor;
                this.observes = observes;
                this.observeAliases = observeAliases;
                this.obsAddrsSeen = obsAddrsSeen;
                this.obsNameBySymbol = obsNameBySymbol;
                this.guardVars = guardVars;
                this.guardVarBySymbol = guardVarBySymbol;
            }

            public override string Invoke(string rawVar)
            {
                // The three key forms are computed once and reused for the cache probes, the tag
                // lookups, the debounce search and the cache writes.
                string aliasKey = Ds2V2Emitter.ResolveTonSensorKey(resolveName, tonSensorAlias, rawVar);
                string resolvedKey = resolveName.Invoke(aliasKey);
                string obsName = "";
                // The first cache hit wins, in the order raw, alias, resolved. TryGetValue
                // overwrites obsName on each probe, so its initial empty value is never returned.
                if (obsNameBySymbol.TryGetValue(rawVar, out obsName) || obsNameBySymbol.TryGetValue(aliasKey, out obsName) || obsNameBySymbol.TryGetValue(resolvedKey, out obsName))
                {
                    return obsName;
                }
                // The tag lookup falls back through the same three key forms. Each later key is
                // tried only when the earlier ones return None.
                FSharpOption<NormalizedTag> tagOpt = Ds2V2Emitter.resolveTagInfo(tagByKey, rawVar);
                if (tagOpt == null)
                {
                    tagOpt = Ds2V2Emitter.resolveTagInfo(tagByKey, aliasKey);
                }
                FSharpOption<NormalizedTag> found = tagOpt;
                if (found == null)
                {
                    found = Ds2V2Emitter.resolveTagInfo(tagByKey, resolvedKey);
                }
                FSharpOption<NormalizedTag> match = found;
                if (match != null)
                {
                    found = match;
                    NormalizedTag tag = found.Value;
                    // If another symbol already created an observe for this tag's address, that
                    // name is reused and cached under rawVar, so the next call for rawVar stops at
                    // the first cache check.
                    if (!string.IsNullOrWhiteSpace(tag.address) && obsNameBySymbol.TryGetValue(tag.address, out obsName))
                    {
                        bool added = obsNameBySymbol.TryAdd(rawVar, obsName);
                        return obsName;
                    }
                    tag = found.Value;
                    if (!string.IsNullOrWhiteSpace(tag.originalSymbol) && obsNameBySymbol.TryGetValue(tag.originalSymbol, out obsName))
                    {
                        bool added = obsNameBySymbol.TryAdd(rawVar, obsName);
                        return obsName;
                    }
                    tag = found.Value;
                    // New observe entries stop once the list holds 160. Unreadable tags never
                    // create one. Both cases fall through to ResolveSignalOperand.
                    if (observes.Count < 160 && Ds2V2Emitter.IsReadableTag(tag))
                    {
                        tag = found.Value;
                        // The name is based on the tag's original symbol, or on "Obs_" plus the
                        // address when there is no symbol. For example, address X10 with no symbol
                        // gives "Obs_X10", which safeIdent and allocUnique then turn into a unique
                        // member name.
                        string baseName = (!string.IsNullOrWhiteSpace(tag.originalSymbol)) ? tag.originalSymbol : ("Obs_" + tag.address);
                        string newName = Ds2V2Emitter.allocUnique(usedCtrlMembers, Ds2V2Emitter.safeIdent("Obs", baseName));
                        tag = found.Value;
                        // The debounce time is searched across raw, alias, resolved and address,
                        // in that order, through FindFirstDebounce.
                        observes.Add(new Tuple<string, string, bool, FSharpOption<int>>(newName, tag.address, false, Ds2V2Emitter.FindFirstDebounce(resolveName, tonSensorAlias, sensorDebounceMs, FSharpList<string>.Cons(rawVar, FSharpList<string>.Cons(aliasKey, FSharpList<string>.Cons(resolvedKey, FSharpList<string>.Cons(tag.address, FSharpList<string>.Empty)))))));
                        tag = found.Value;
                        bool added = obsAddrsSeen.Add(tag.address);
                        // All four key forms are mapped to the new name, so a later lookup by any
                        // of them hits the cache. TryAdd leaves any earlier mapping for a key in
                        // place.
                        added = obsNameBySymbol.TryAdd(rawVar, newName);
                        added = obsNameBySymbol.TryAdd(aliasKey, newName);
                        added = obsNameBySymbol.TryAdd(resolvedKey, newName);
                        tag = found.Value;
                        added = obsNameBySymbol.TryAdd(tag.address, newName);
                        return newName;
                    }
                }
                // This fallback is reached when no tag is found, or when a tag is found but the
                // cap has been reached or the tag is unreadable. It passes null as the final
                // argument.
                return Ds2V2Emitter.ResolveSignalOperand(warnings, usedCtrlMembers, completionWorkBySensor, observeAliases, obsNameBySymbol, guardVars, guardVarBySymbol, rawVar, aliasKey, resolvedKey, null);
            }
        }

        /// <summary>
        /// Choose function that removes completion sensors which IsCompletionInSequence reports as
        /// already in sequence for the target work. It also rebuilds AND groups from the operands
        /// that remain.
        /// </summary>
        internal sealed class SequenceGuardFilter : FSharpFunc<CoilCondition, FSharpOption<CoilCondition>>
        {
            public FSharpFunc<string, string> resolveName;

            public Dictionary<string, string> tonSensorAlias;

            public Dictionary<string, string> completionWorkBySensor;

            public Dictionary<string, HashSet<string>> incomingSeqByWork;

            public string tgtWorkKey;

            [DebuggerNonUserCode]
            internal SequenceGuardFilter(FSharpFunc<string, string> resolveName, Dictionary<string, string> tonSensorAlias, Dictionary<string, string> completionWorkBySensor, Dictionary<string, HashSet<string>> incomingSeqByWork, string tgtWorkKey)
            {
                this.resolveName = resolveName;
                this.tonSensorAlias = tonSensorAlias;
                this.completionWorkBySensor = completionWorkBySensor;
                this.incomingSeqByWork = incomingSeqByWork;
                this.tgtWorkKey = tgtWorkKey;
            }

            public override FSharpOption<CoilCondition> Invoke(CoilCondition c)
            {
                // A Var or Rising operand is dropped only when its name is a completion in
                // sequence. Otherwise control falls through to the AND check, which does not
                // match, and the condition is kept as it is.
                if (c.IsVar)
                {
                    CoilCondition.Var varCond = (CoilCondition.Var)c;
                    if (Ds2V2Emitter.IsCompletionInSequence(resolveName, tonSensorAlias, completionWorkBySensor, incomingSeqByWork, tgtWorkKey, varCond._name))
                    {
                        return null;
                    }
                }
                else if (c.IsRising)
                {
                    CoilCondition.Rising risingCond = (CoilCondition.Rising)c;
                    if (Ds2V2Emitter.IsCompletionInSequence(resolveName, tonSensorAlias, completionWorkBySensor, incomingSeqByWork, tgtWorkKey, risingCond._name))
                    {
                        return null;
                    }
                }
                // AND operands are filtered by a new guard built from the same captured context.
                // OR, NOT and other shapes are returned unchanged, and their contents are not
                // inspected.
                if (c.IsAnd)
                {
                    CoilCondition.And andCond = (CoilCondition.And)c;
                    CoilCondition[] items = andCond._operands;
                    CoilCondition[] array = ArrayModule.Choose<CoilCondition, CoilCondition>(Ds2V2Emitter.CreateSequenceGuard(resolveName, tonSensorAlias, completionWorkBySensor, incomingSeqByWork, tgtWorkKey), items);
                    // An AND whose operands are all removed becomes None, a single survivor is
                    // unwrapped, and two or more are rewrapped. For example, And(a, done, b)
                    // becomes And(a, b), and And(done, a) becomes a.
                    if (array.Length == 0)
                    {
                        return null;
                    }
                    if (array.Length == 1)
                    {
                        return FSharpOption<CoilCondition>.Some(array[0]);
                    }
                    return FSharpOption<CoilCondition>.Some(CoilCondition.NewAnd(array));
                }
                return FSharpOption<CoilCondition>.Some(c);
            }
        }

        internal sealed class ErrorDiagnosticFilter : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal ErrorDiagnosticFilter()
            {
            }

            public override bool Invoke(Diagnostic x)
            {
                // Severity is matched ignoring case, so both "Error" and "error" pass.
                return x.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
            }

            internal static readonly ErrorDiagnosticFilter Instance = new ErrorDiagnosticFilter();
        }

        internal sealed class UnsupportedCapabilityDiagnostic : FSharpFunc<string, Diagnostic>
        {
            public string projBase;

            [DebuggerNonUserCode]
            internal UnsupportedCapabilityDiagnostic(string projBase)
            {
                this.projBase = projBase;
            }

            /// <summary>
            /// Turns each unsupported-capability message into a warning diagnostic for projBase.
            /// The message becomes the diagnostic text, the position fields are fixed at 1, and
            /// fixed refactoring advice is attached.
            /// </summary>
            public override Diagnostic Invoke(string w)
            {
                return new Diagnostic("CAPABILITY_UNSUPPORTED", "CAPABILITY_UNSUPPORTED", "warning", projBase, 1, 1, 1, 1, w, "Refactor unsupported control loops, arithmetic expressions, or custom FB calls before round-tripping to ds2 v2.");
            }
        }

        internal sealed class UnsupportedCapabilityMatcher : FSharpFunc<string, bool>
        {
            [DebuggerNonUserCode]
            internal UnsupportedCapabilityMatcher()
            {
            }

            public override bool Invoke(string w)
            {
                // Matches the marker anywhere in the warning text, ignoring case.
                return w.Contains("CAPABILITY_UNSUPPORTED", StringComparison.OrdinalIgnoreCase);
            }

            internal static readonly UnsupportedCapabilityMatcher Instance = new UnsupportedCapabilityMatcher();
        }

        internal sealed class ErrorSeverityFilter : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal ErrorSeverityFilter()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                // This check is ordinal and case-sensitive, so "Error" does not pass here,
                // although ErrorDiagnosticFilter accepts it.
                return string.Equals(d.Severity, "error");
            }

            internal static readonly ErrorSeverityFilter Instance = new ErrorSeverityFilter();
        }

        internal sealed class NonOneShotHintFilter : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal NonOneShotHintFilter()
            {
            }

            /// <summary>
            /// Keeps diagnostics that are not errors, except the one-shot flow hint. Both
            /// comparisons are ordinal and case-sensitive.
            /// </summary>
            public override bool Invoke(Diagnostic d)
            {
                if (!string.Equals(d.Severity, "error"))
                {
                    return !string.Equals(d.Code, "DS2-I001_ONE_SHOT_FLOW_HINT");
                }
                return false;
            }

            internal static readonly NonOneShotHintFilter Instance = new NonOneShotHintFilter();
        }

        internal sealed class DiagnosticLineFormatter : FSharpFunc<Diagnostic, string>
        {
            [DebuggerNonUserCode]
            internal DiagnosticLineFormatter()
            {
            }

            public override string Invoke(Diagnostic e)
            {
                return $"{e.Code} ({e.Path} L{e.Line}): {e.Message}";
            }

            internal static readonly DiagnosticLineFormatter Instance = new DiagnosticLineFormatter();
        }

        internal sealed class EmitDefaults : FSharpFunc<string, string>
        {
            [DebuggerNonUserCode]
            internal EmitDefaults()
            {
            }

            /// <summary>
            /// Identity function: it returns its input unchanged, which lets a caller that needs a
            /// mapping function apply none.
            /// </summary>
            public override string Invoke(string x)
            {
                return x;
            }

            internal static readonly EmitDefaults Instance = new EmitDefaults();
        }
    }
}
