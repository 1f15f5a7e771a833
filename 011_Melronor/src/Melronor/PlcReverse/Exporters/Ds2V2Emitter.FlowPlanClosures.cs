/*
 * Supplies the constructor, printing, hashing and structural equality for the FlowPlan record,
 * plus small function objects handed to F# collection functions by the rest of the emitter. These
 * cover name matching, exclusion and lowercasing, limits and scores for flows and works,
 * descending comparers, filters that keep links and pairs between retained names, device filters
 * and sorts, and wrappers over coil-condition helpers such as flattening, hold stripping,
 * formatting and coil matching. Some of them chain together: FlowComplexityKey turns each flow
 * into an (index, score) pair, FlowPairOrderComparer orders those pairs by score, highest first,
 * and FlowPairIndexSelector maps them back to indices. Most closures keep no state; the others
 * hold the names, sets or dictionaries passed to their constructors and read them on every Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.PlcReverse.Ir;
using Melronor.PlcReverse.Ingestion;

namespace Melronor.PlcReverse.Exporters;

public static partial class Ds2V2Emitter
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    internal sealed partial class FlowPlan : IEquatable<FlowPlan>, IStructuralEquatable
    {
        /// <summary>
        /// Mutexes is another name for EndpointPairs and returns the same list instance, so
        /// anything added through one is seen through the other.
        /// </summary>
        internal List<Tuple<string, string>> Mutexes => EndpointPairs;

        /// <summary>
        /// Stores the lists by reference without copying, so later changes the caller makes to
        /// these lists show up in the plan and in its equality and hash results.
        /// </summary>
        internal FlowPlan(string name, List<WorkPlan> works, List<LinkPlan> links, List<Tuple<string, string>> mutexes)
        {
            FlowName = name;
            WorkPlanList = works;
            LinkPlanList = links;
            EndpointPairs = mutexes;
        }

        /// <summary>
        /// The F# "%+A" format prints the record structurally with its field names and nested list
        /// contents.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FlowPlan, string>>(
                new PrintfFormat<FSharpFunc<FlowPlan, string>, Unit, string, string, FlowPlan>("%+A")).Invoke(this);

        /// <summary>
        /// Folds the four fields in reverse order (EndpointPairs, LinkPlanList, WorkPlanList,
        /// FlowName): each step computes -1640531527 + (fieldHash + (hash &lt;&lt; 6) + (hash
        /// &gt;&gt; 2)). The first step starts from 0, so it yields just -1640531527 plus the
        /// EndpointPairs hash. Integer overflow wraps silently because C# arithmetic is unchecked
        /// by default. The same four fields decide Equals, so equal plans hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, EndpointPairs) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, LinkPlanList) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, WorkPlanList) + ((hash << 6) + (hash >> 2)));
            // A null FlowName counts as hash 0 instead of throwing.
            hash = -1640531527 + ((FlowName == null ? 0 : FlowName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Comparer-driven equality: FlowName is compared ordinally, then each list structurally
        /// through comp, stopping at the first mismatch. A null argument gives false.
        /// </summary>
        internal bool Equals(FlowPlan obj, IEqualityComparer comp)
        {
            if (obj is null) return false;
            return string.Equals(FlowName, obj.FlowName)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, WorkPlanList, obj.WorkPlanList)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, LinkPlanList, obj.LinkPlanList)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, EndpointPairs, obj.EndpointPairs);
        }

        /// <summary>
        /// Any argument that is not a FlowPlan, including null, compares unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is FlowPlan other && Equals(other, comp);

        /// <summary>
        /// Compares the same fields as the comparer overload but uses the F# ER equality
        /// intrinsics, not a caller-supplied comparer.
        /// </summary>
        public bool Equals(FlowPlan obj)
        {
            if (obj is null) return false;
            return string.Equals(FlowName, obj.FlowName)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(WorkPlanList, obj.WorkPlanList)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(LinkPlanList, obj.LinkPlanList)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(EndpointPairs, obj.EndpointPairs);
        }

        public override bool Equals(object obj) => obj is FlowPlan other && Equals(other);
    }

    /// <summary>
    /// Matches a name equal to Name2 or ending in "_" + Name2, both ignoring case. With Name2
    /// "ADV", "adv" and "Cyl1_ADV" match, but "CYLADV" does not, because the underscore is
    /// required. A null input throws.
    /// </summary>
    internal sealed class FirstActionMatcher : FSharpFunc<string, bool>
    {
        public string Name2;
        internal FirstActionMatcher(string name2) { Name2 = name2; }
        public override bool Invoke(string x) => x.Equals(Name2, StringComparison.OrdinalIgnoreCase) || x.EndsWith("_" + Name2, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Same matching rule as FirstActionMatcher, applied to its own captured Name3.
    /// </summary>
    internal sealed class SecondActionMatcher : FSharpFunc<string, bool>
    {
        public string Name3;
        internal SecondActionMatcher(string name3) { Name3 = name3; }
        public override bool Invoke(string x) => x.Equals(Name3, StringComparison.OrdinalIgnoreCase) || x.EndsWith("_" + Name3, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Identity mapping, used where a string selector is required but the value must stay
    /// unchanged.
    /// </summary>
    internal sealed class IdentityStringSelector : FSharpFunc<string, string>
    {
        internal IdentityStringSelector() { }
        public override string Invoke(string x) => x;
        internal static readonly IdentityStringSelector Instance = new IdentityStringSelector();
    }

    /// <summary>
    /// Keeps a name only if it differs from both captured names, using ordinal, case-sensitive
    /// comparison. The constructor takes the second name first.
    /// </summary>
    internal sealed class ExcludeTwoNames : FSharpFunc<string, bool>
    {
        public string SecondExcluded;
        public string FirstExcluded;
        internal ExcludeTwoNames(string secondExcluded, string firstExcluded) { SecondExcluded = secondExcluded; FirstExcluded = firstExcluded; }
        public override bool Invoke(string x) => !string.Equals(x, FirstExcluded) && !string.Equals(x, SecondExcluded);
    }

    /// <summary>
    /// Lowercases with the invariant culture so results do not depend on the current locale; a null
    /// string throws.
    /// </summary>
    internal sealed class LowerInvariantSelector : FSharpFunc<string, string>
    {
        internal LowerInvariantSelector() { }
        public override string Invoke(string s) => s.ToLowerInvariant();
        internal static readonly LowerInvariantSelector Instance = new LowerInvariantSelector();
    }

    /// <summary>
    /// Case-insensitive form of ExcludeTwoNames: "Home" is excluded when a captured name is "HOME".
    /// Calling x.Equals means a null x throws instead of being kept.
    /// </summary>
    internal sealed class ExcludeTwoNamesIgnoreCase : FSharpFunc<string, bool>
    {
        public string SecondExcluded;
        public string FirstExcluded;
        internal ExcludeTwoNamesIgnoreCase(string secondExcluded, string firstExcluded) { SecondExcluded = secondExcluded; FirstExcluded = firstExcluded; }
        public override bool Invoke(string x) => !x.Equals(FirstExcluded, StringComparison.OrdinalIgnoreCase) && !x.Equals(SecondExcluded, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Same invariant lowercasing as LowerInvariantSelector, kept as a separate singleton.
    /// </summary>
    internal sealed class LowerInvariantNormalizer : FSharpFunc<string, string>
    {
        internal LowerInvariantNormalizer() { }
        public override string Invoke(string s) => s.ToLowerInvariant();
        internal static readonly LowerInvariantNormalizer Instance = new LowerInvariantNormalizer();
    }

    /// <summary>
    /// The limit is exclusive: a work with 32 calls passes, and one with 33 is reported as
    /// exceeding it.
    /// </summary>
    internal sealed class WorkPlanExceedsLimit : FSharpFunc<WorkPlan, bool>
    {
        internal WorkPlanExceedsLimit() { }
        public override bool Invoke(WorkPlan w) => w.CallList.Count > 32;
        internal static readonly WorkPlanExceedsLimit Instance = new WorkPlanExceedsLimit();
    }

    /// <summary>
    /// True when at least one work exceeds the call limit; a flow with no works gives false.
    /// </summary>
    internal sealed class FlowHasOversizedWork : FSharpFunc<FlowPlan, bool>
    {
        internal FlowHasOversizedWork() { }
        public override bool Invoke(FlowPlan fl) { var works = fl.WorkPlanList; return SeqModule.Exists<WorkPlan>(WorkPlanExceedsLimit.Instance, (IEnumerable<WorkPlan>)works); }
        internal static readonly FlowHasOversizedWork Instance = new FlowHasOversizedWork();
    }

    /// <summary>
    /// Score = links × 4 + endpoint pairs × 2 + works, paired with the flow's position. For
    /// example, 3 links, 2 pairs and 5 works at index 7 give (7, 12 + 4 + 5) = (7, 21).
    /// </summary>
    internal sealed class FlowComplexityKey : OptimizedClosures.FSharpFunc<int, FlowPlan, Tuple<int, int>>
    {
        internal FlowComplexityKey() { }
        public override Tuple<int, int> Invoke(int idx, FlowPlan fl) => new(idx, fl.LinkPlanList.Count * 4 + fl.EndpointPairs.Count * 2 + fl.WorkPlanList.Count);
        internal static readonly FlowComplexityKey Instance = new FlowComplexityKey();
    }

    /// <summary>
    /// Returns 1 when b scores higher, -1 when lower and 0 on a tie, which sorts pairs by
    /// descending Item2. For a = (0, 21) and b = (1, 30) it returns 1, so b comes first.
    /// </summary>
    internal sealed class FlowPairOrderComparer : OptimizedClosures.FSharpFunc<Tuple<int, int>, Tuple<int, int>, int>
    {
        internal FlowPairOrderComparer() { }
        public override int Invoke(Tuple<int, int> a, Tuple<int, int> b) => (b.Item2 > a.Item2 ? 1 : 0) - (b.Item2 < a.Item2 ? 1 : 0);
        internal static readonly FlowPairOrderComparer Instance = new FlowPairOrderComparer();
    }

    /// <summary>
    /// Drops the score and keeps the original index, so a sorted list of pairs can be mapped back
    /// to flow positions.
    /// </summary>
    internal sealed class FlowPairIndexSelector : FSharpFunc<Tuple<int, int>, int>
    {
        internal FlowPairIndexSelector() { }
        public override int Invoke(Tuple<int, int> tupledArg) => tupledArg.Item1;
        internal static readonly FlowPairIndexSelector Instance = new FlowPairIndexSelector();
    }

    /// <summary>
    /// Same descending rule as FlowPairOrderComparer, applied to the third item of a triple.
    /// </summary>
    internal sealed class TripleThirdComparer : OptimizedClosures.FSharpFunc<Tuple<int, int, int>, Tuple<int, int, int>, int>
    {
        internal TripleThirdComparer() { }
        public override int Invoke(Tuple<int, int, int> a, Tuple<int, int, int> b) => (b.Item3 > a.Item3 ? 1 : 0) - (b.Item3 < a.Item3 ? 1 : 0);
        internal static readonly TripleThirdComparer Instance = new TripleThirdComparer();
    }

    /// <summary>
    /// Keeps only the first two items as a value tuple; the local named fl holds the triple's
    /// second int, not a FlowPlan.
    /// </summary>
    internal sealed class TripleToPairConverter : FSharpFunc<Tuple<int, int, int>, ValueTuple<int, int>>
    {
        internal TripleToPairConverter() { }
        public override ValueTuple<int, int> Invoke(Tuple<int, int, int> tupledArg) { var idx = tupledArg.Item1; var fl = tupledArg.Item2; return new(idx, fl); }
        internal static readonly TripleToPairConverter Instance = new TripleToPairConverter();
    }

    /// <summary>
    /// A link survives only when both its source and target work names are in the set. Lookups use
    /// the set's own comparer, so case sensitivity depends on how the set was built.
    /// </summary>
    internal sealed class LinkBetweenKeptNames : FSharpFunc<LinkPlan, bool>
    {
        public HashSet<string> keptNames;
        internal LinkBetweenKeptNames(HashSet<string> keptNames) { this.keptNames = keptNames; }
        public override bool Invoke(LinkPlan lk) => keptNames.Contains(lk.SrcWorkName) && keptNames.Contains(lk.TgtWorkName);
    }

    /// <summary>
    /// Same both-ends rule for string pairs such as mutex endpoints.
    /// </summary>
    internal sealed class PairBetweenKeptNames : FSharpFunc<Tuple<string, string>, bool>
    {
        public HashSet<string> keptNames;
        internal PairBetweenKeptNames(HashSet<string> keptNames) { this.keptNames = keptNames; }
        public override bool Invoke(Tuple<string, string> tupledArg) { string a = tupledArg.Item1, b = tupledArg.Item2; return keptNames.Contains(a) && keptNames.Contains(b); }
    }

    /// <summary>
    /// A device missing from the dictionary, or present with a count of 0, is treated as having no
    /// calls.
    /// </summary>
    internal sealed class DeviceHasCalls : FSharpFunc<DevicePlan, bool>
    {
        public Dictionary<string, int> devCallCount;
        internal DeviceHasCalls(Dictionary<string, int> devCallCount) { this.devCallCount = devCallCount; }
        public override bool Invoke(DevicePlan d) { if (devCallCount.TryGetValue(d.name, out var n)) return n > 0; return false; }
    }

    /// <summary>
    /// Orders devices by DeviceSortScore from the captured counts, higher first; equal scores
    /// return 0.
    /// </summary>
    internal sealed class DeviceCallCountComparer : OptimizedClosures.FSharpFunc<DevicePlan, DevicePlan, int>
    {
        public Dictionary<string, int> devCallCount;
        internal DeviceCallCountComparer(Dictionary<string, int> devCallCount) { this.devCallCount = devCallCount; }
        public override int Invoke(DevicePlan a, DevicePlan b) { var bv = DeviceSortScore(devCallCount, b); var av = DeviceSortScore(devCallCount, a); return (bv > av ? 1 : 0) - (bv < av ? 1 : 0); }
    }

    /// <summary>
    /// A third invariant-lowercase singleton with the same behavior as the two above.
    /// </summary>
    internal sealed class LowerInvariantConverter : FSharpFunc<string, string>
    {
        internal LowerInvariantConverter() { }
        public override string Invoke(string s) => s.ToLowerInvariant();
        internal static readonly LowerInvariantConverter Instance = new LowerInvariantConverter();
    }

    /// <summary>
    /// Wraps flattenAndCond so it can be passed where an F# function value is expected, for example
    /// when collecting the operands of an And.
    /// </summary>
    internal sealed class AndConditionFlattener : FSharpFunc<CoilCondition, FSharpList<CoilCondition>>
    {
        internal AndConditionFlattener() { }
        public override FSharpList<CoilCondition> Invoke(CoilCondition c) => flattenAndCond(c);
        internal static readonly AndConditionFlattener Instance = new AndConditionFlattener();
    }

    /// <summary>
    /// Wraps flattenOrCond in the same way for Or operands.
    /// </summary>
    internal sealed class OrConditionFlattener : FSharpFunc<CoilCondition, FSharpList<CoilCondition>>
    {
        internal OrConditionFlattener() { }
        public override FSharpList<CoilCondition> Invoke(CoilCondition c) => flattenOrCond(c);
        internal static readonly OrConditionFlattener Instance = new OrConditionFlattener();
    }

    /// <summary>
    /// Binds the coil's raw and resolved names, the mutex set, the name resolver and the isOwnFb
    /// predicate so stripHoldCond can be applied to each sub-condition. The option it returns comes
    /// straight from stripHoldCond.
    /// </summary>
    internal sealed class HoldCondStripper : FSharpFunc<CoilCondition, FSharpOption<CoilCondition>>
    {
        public FSharpFunc<string, string> resolveName;
        public HashSet<string> mutexSet;
        public FSharpFunc<string, bool> isOwnFb;
        public string coilRaw;
        public string coilSym;
        internal HoldCondStripper(FSharpFunc<string, string> resolveName, HashSet<string> mutexSet, FSharpFunc<string, bool> isOwnFb, string coilRaw, string coilSym)
        {
            this.resolveName = resolveName; this.mutexSet = mutexSet; this.isOwnFb = isOwnFb; this.coilRaw = coilRaw; this.coilSym = coilSym;
        }
        public override FSharpOption<CoilCondition> Invoke(CoilCondition c) => stripHoldCond(resolveName, mutexSet, isOwnFb, coilRaw, coilSym, c);
    }

    /// <summary>
    /// Same captured state and call as HoldCondStripper, as a separate closure type.
    /// </summary>
    internal sealed class HoldCondStripperSecond : FSharpFunc<CoilCondition, FSharpOption<CoilCondition>>
    {
        public FSharpFunc<string, string> resolveName;
        public HashSet<string> mutexSet;
        public FSharpFunc<string, bool> isOwnFb;
        public string coilRaw;
        public string coilSym;
        internal HoldCondStripperSecond(FSharpFunc<string, string> resolveName, HashSet<string> mutexSet, FSharpFunc<string, bool> isOwnFb, string coilRaw, string coilSym)
        {
            this.resolveName = resolveName; this.mutexSet = mutexSet; this.isOwnFb = isOwnFb; this.coilRaw = coilRaw; this.coilSym = coilSym;
        }
        public override FSharpOption<CoilCondition> Invoke(CoilCondition c) => stripHoldCond(resolveName, mutexSet, isOwnFb, coilRaw, coilSym, c);
    }

    /// <summary>
    /// Formats a sub-condition and puts parentheses around Or conditions only; every other kind is
    /// returned unwrapped. When formatCoilCondition gives None (null), the result is None too.
    /// </summary>
    internal sealed class ParenWrapFormatterTag5 : FSharpFunc<CoilCondition, FSharpOption<string>>
    {
        public FSharpFunc<string, string> resolveRef;
        internal ParenWrapFormatterTag5(FSharpFunc<string, string> resolveRef) { this.resolveRef = resolveRef; }
        public override FSharpOption<string> Invoke(CoilCondition sub)
        {
            var formatted = formatCoilCondition(resolveRef, sub);
            if (formatted is null) return null;
            if (sub.IsOr) return FSharpOption<string>.Some("(" + formatted.Value + ")");
            return FSharpOption<string>.Some(formatted.Value);
        }
    }

    /// <summary>
    /// Mirror of ParenWrapFormatterTag5: only And sub-conditions get parentheses.
    /// </summary>
    internal sealed class ParenWrapFormatterTag4 : FSharpFunc<CoilCondition, FSharpOption<string>>
    {
        public FSharpFunc<string, string> resolveRef;
        internal ParenWrapFormatterTag4(FSharpFunc<string, string> resolveRef) { this.resolveRef = resolveRef; }
        public override FSharpOption<string> Invoke(CoilCondition sub)
        {
            var formatted = formatCoilCondition(resolveRef, sub);
            if (formatted is null) return null;
            if (sub.IsAnd) return FSharpOption<string>.Some("(" + formatted.Value + ")");
            return FSharpOption<string>.Some(formatted.Value);
        }
    }

    /// <summary>
    /// Decides whether a raw variable is a physical input by checking rules in order; the first
    /// rule that fires wins.
    /// </summary>
    internal sealed class IsPhysicalInputVar : FSharpFunc<string, bool>
    {
        public FSharpFunc<string, string> resolveName;
        public Dictionary<string, NormalizedTag> tagByKey;
        public HashSet<string> coilSymSet;
        internal IsPhysicalInputVar(FSharpFunc<string, string> resolveName, Dictionary<string, NormalizedTag> tagByKey, HashSet<string> coilSymSet)
        {
            this.resolveName = resolveName; this.tagByKey = tagByKey; this.coilSymSet = coilSymSet;
        }
        public override bool Invoke(string rawVar)
        {
            var sym = resolveName.Invoke(rawVar);
            // Anything that is itself a coil, by raw or resolved name, is never an input; this
            // check comes before any tag lookup.
            if (coilSymSet.Contains(rawVar) || coilSymSet.Contains(sym)) return false;
            // F# None is null here, so the lookup by resolved name runs only when the raw-name
            // lookup finds nothing.
            var tag = resolveTagInfo(tagByKey, rawVar) ?? resolveTagInfo(tagByKey, sym);
            // A known tag counts as an input when its ioKind is In or its address starts with
            // "%I", ignoring case.
            if (tag is not null && (tag.Value.ioKind.Equals(IoKind.In, LanguagePrimitives.GenericEqualityComparer) || tag.Value.address.StartsWith("%I", StringComparison.OrdinalIgnoreCase))) return true;
            // Without a matching tag, a raw name that is itself a "%I" address still counts as an
            // input.
            if (rawVar.StartsWith("%I", StringComparison.OrdinalIgnoreCase)) return true;
            // Last resort: the trimmed resolved name is tested against the input-suffix pattern.
            return Patterns.TagNormalizer.InputSuffixPattern.IsMatch(sym.Trim());
        }
    }

    /// <summary>
    /// Only parameters named PT_MS or PT (any case) are parsed, as IEC time values in milliseconds;
    /// any other parameter yields None. A value that does not parse gives whatever
    /// tryParseIecTimeMs returns.
    /// </summary>
    internal sealed class TimerPresetParser : FSharpFunc<Tuple<string, string>, FSharpOption<int>>
    {
        internal TimerPresetParser() { }
        public override FSharpOption<int> Invoke(Tuple<string, string> tupledArg) { string pname = tupledArg.Item1, val = tupledArg.Item2; if (pname.Equals("PT_MS", StringComparison.OrdinalIgnoreCase) || pname.Equals("PT", StringComparison.OrdinalIgnoreCase)) return Melronor.PlcReverse.Ingestion.XgwxDirectParser.tryParseIecTimeMs(val); return null; }
        internal static readonly TimerPresetParser Instance = new TimerPresetParser();
    }

    internal sealed class InputValueSelector : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
    {
        internal InputValueSelector() { }
        /// <summary>
        /// Returns the value of the IN parameter (any case) and None for every other parameter.
        /// </summary>
        public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg) { string pname = tupledArg.Item1, val = tupledArg.Item2; if (pname.Equals("IN", StringComparison.OrdinalIgnoreCase)) return FSharpOption<string>.Some(val); return null; }
        internal static readonly InputValueSelector Instance = new InputValueSelector();
    }

    /// <summary>
    /// Accepts a parameter named Q or an unnamed (blank) one, but only when its value is not blank.
    /// ("", "M100") gives Some "M100", while ("Q", " ") gives None.
    /// </summary>
    internal sealed class OutputValueSelector : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
    {
        internal OutputValueSelector() { }
        public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg) { string pname = tupledArg.Item1, val = tupledArg.Item2; if ((pname.Equals("Q", StringComparison.OrdinalIgnoreCase) || String.IsNullOrWhiteSpace(pname)) && !String.IsNullOrWhiteSpace(val)) return FSharpOption<string>.Some(val); return null; }
        internal static readonly OutputValueSelector Instance = new OutputValueSelector();
    }

    /// <summary>
    /// Binds the coil's raw and resolved names and the resolver so ReferencesCoil can be used as a
    /// predicate over conditions.
    /// </summary>
    internal sealed class CoilConditionMatcher : FSharpFunc<CoilCondition, bool>
    {
        public FSharpFunc<string, string> resolveName;
        public string coilRaw;
        public string coilSym;
        internal CoilConditionMatcher(FSharpFunc<string, string> resolveName, string coilRaw, string coilSym) { this.resolveName = resolveName; this.coilRaw = coilRaw; this.coilSym = coilSym; }
        public override bool Invoke(CoilCondition c) => ReferencesCoil(resolveName, coilRaw, coilSym, c);
    }
}
