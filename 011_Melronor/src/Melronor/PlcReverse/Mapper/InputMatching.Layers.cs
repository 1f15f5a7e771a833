using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Mapper
{
    public static partial class InputMatching
    {
        /// <summary>
        /// Index of the input tags by symbol (case-insensitive; a repeated symbol keeps the first
        /// tag and is reported), their (symbol, tag) pairs in symbol/address order and each
        /// symbol's character set for the similarity layer.
        /// </summary>
        public static IndexedInputs buildIndexWithWarnings(NormalizedTag[] inTags, List<string> warnings)
        {
            var symbolToTag = new Dictionary<string, NormalizedTag>(StringComparer.OrdinalIgnoreCase);
            foreach (NormalizedTag t in inTags)
            {
                if (string.IsNullOrWhiteSpace(t.originalSymbol))
                    continue;
                if (!symbolToTag.TryAdd(t.originalSymbol, t))
                    warnings.Add($"[InputMatching] 입력 심볼 중복 '{t.originalSymbol}': 첫 태그({symbolToTag[t.originalSymbol].address})만 사용합니다.");
            }
            Tuple<string, NormalizedTag>[] pairs = ArrayModule.SortWith(SymbolTagPairComparerFactory.Instance, symbolToTag.Select(kv => Tuple.Create(kv.Key, kv.Value)).ToArray());
            Tuple<string, HashSet<char>>[] charSets = pairs.Select(p => Tuple.Create(p.Item1, toCharSet(p.Item1))).ToArray();
            return new IndexedInputs(symbolToTag, pairs, charSets);
        }

        /// <summary>
        /// The matching layers for one output symbol, first hit wins: explicit keyword rules
        /// (score 1.0), mapping-set API keyword pairs (0.95), symmetry rules and out/in suffix
        /// pairs (0.9), then name similarity (the best input at or above the similarity threshold);
        /// the three best similarity candidates are reported either way.
        /// </summary>
        internal static MatchResult MatchLayers(MapperConfig cfg, IndexedInputs idx, NormalizedTag outTag, string outSym, Unit unitVar)
        {
            FSharpList<Tuple<string, string, double>> none = FSharpList<Tuple<string, string, double>>.Empty;
            MatchResult Lookup(FSharpOption<string> candidate, MatchStrategy strategy, double score)
            {
                if (candidate != null && !string.Equals(candidate.Value, outSym, StringComparison.OrdinalIgnoreCase) && idx.symbolToTag.TryGetValue(candidate.Value, out NormalizedTag t))
                    return new MatchResult(outTag.address, outSym, strategy, score, t.address, t.originalSymbol, none);
                return null;
            }
            MatchResult hit;
            foreach (ExplicitMappingRule rule in cfg.explicitMappings)
                if (!string.IsNullOrEmpty(rule.outputKeywordText)
                    && (hit = Lookup(ReplaceTokenOccurrence(outSym, rule.outputKeywordText, rule.inputKeywordText, false, 0), MatchStrategy.Explicit, 1.0)) != null)
                    return hit;
            foreach (MappingSet set in cfg.mappingSets)
            {
                if (!set.deviceKeywordList.IsEmpty && !set.deviceKeywordList.Any(k => outSym.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0))
                    continue;
                foreach (ApiMapping api in set.apiMappingList)
                    foreach (string ok in api.outputKeywords)
                        foreach (string ik in api.inputKeywords)
                            if (!string.IsNullOrEmpty(ok) && (hit = Lookup(ReplaceTokenOccurrence(outSym, ok, ik, true, 0), MatchStrategy.MappingSet, 0.95)) != null)
                                return hit;
            }
            foreach (SymmetryRule rule in cfg.symmetryRules)
            {
                string outP = rule.outputPatternText, inP = rule.inputPatternText;
                if (string.IsNullOrEmpty(outP))
                    continue;
                FSharpOption<string> candidate = outP.IndexOfAny(new[] { '*', '?' }) >= 0 ? RewriteWithWildcards(outSym, outP, inP, null) : ReplaceTokenOccurrence(outSym, outP, inP, true, 0);
                if ((hit = Lookup(candidate, MatchStrategy.Symmetry, 0.9)) != null)
                    return hit;
            }
            foreach (Tuple<string, string> pair in cfg.outInSuffixPairs)
                if (!string.IsNullOrEmpty(pair.Item1) && outSym.EndsWith(pair.Item1, StringComparison.OrdinalIgnoreCase)
                    && (hit = Lookup(FSharpOption<string>.Some(outSym.Substring(0, outSym.Length - pair.Item1.Length) + pair.Item2), MatchStrategy.Symmetry, 0.9)) != null)
                    return hit;
            HashSet<char> outChars = toCharSet(outSym);
            string outUpper = outSym.ToUpperInvariant();
            Tuple<string, string, double>[] best = idx.symbolCharSets
                .Where(p => !string.Equals(p.Item1, outSym, StringComparison.OrdinalIgnoreCase))
                .Select(p => Tuple.Create(p.Item1, idx.symbolToTag[p.Item1].address, jaccardCached(outChars, p.Item2) * 0.6 + commonPrefixUpper(outUpper, p.Item1.ToUpperInvariant()) * 0.4))
                .OrderByDescending(c => c.Item3).ThenBy(c => c.Item1, StringComparer.Ordinal).Take(3).ToArray();
            FSharpList<Tuple<string, string, double>> candidates = ListModule.OfArray(best);
            if (best.Length > 0 && best[0].Item3 >= cfg.similarityThreshold)
                return new MatchResult(outTag.address, outSym, MatchStrategy.Similarity, best[0].Item3, best[0].Item2, best[0].Item1, candidates);
            return new MatchResult(outTag.address, outSym, MatchStrategy.NoMatch, 0.0, "", "", candidates);
        }
    }
}
