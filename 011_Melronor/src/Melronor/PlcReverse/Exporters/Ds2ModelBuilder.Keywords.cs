using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Exporters
{
    public static partial class Ds2ModelBuilder
    {
        /// <summary>
        /// Each API keyword with the two forms extractApiC looks for: "_kw_" inside the symbol and
        /// "_kw" at its end.
        /// </summary>
        internal static Tuple<string, string, string>[] compileApiKeywords(IEnumerable<string> keywords)
        {
            return keywords.Where(k => !string.IsNullOrEmpty(k))
                .Select(k => new Tuple<string, string, string>(k, "_" + k + "_", "_" + k))
                .ToArray();
        }

        /// <summary>
        /// The input tag paired with an output symbol: for the first (out, in) suffix pair whose
        /// out suffix ends the symbol, the symbol with that suffix swapped for the in suffix,
        /// looked up by normalized symbol, then by raw symbol. None when no pair finds a tag.
        /// </summary>
        internal static FSharpOption<NormalizedTag> findInPair(string normSym, Dictionary<string, NormalizedTag> byNormSymbol, Dictionary<string, NormalizedTag> bySymbol, IEnumerable<Tuple<string, string>> outInPairs)
        {
            foreach (Tuple<string, string> pair in outInPairs)
            {
                if (string.IsNullOrEmpty(pair.Item1) || !normSym.EndsWith(pair.Item1, StringComparison.Ordinal))
                    continue;
                string candidate = normSym.Substring(0, normSym.Length - pair.Item1.Length) + pair.Item2;
                NormalizedTag tag;
                if (byNormSymbol.TryGetValue(candidate, out tag) || bySymbol.TryGetValue(candidate, out tag))
                    return FSharpOption<NormalizedTag>.Some(tag);
            }
            return null;
        }
    }
}
