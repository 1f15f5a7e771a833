using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.PlcReverse.Mapper;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Exporters
{
    public static partial class Ds2CsvEmitter
    {
        /// <summary>
        /// The offered candidate that is an input-like tag with the highest score (then the
        /// stronger rank, then the name); None when no candidate is an input. Two different
        /// inputs with the same top score are reported as ambiguous.
        /// </summary>
        internal static FSharpOption<Tuple<NormalizedTag, double, int, bool>> PickTriangleCandidate(List<string> warnings, RungLogicIndex rungIdx, Dictionary<string, SynonymGroup> kwToGroup, Dictionary<string, NormalizedTag> canonTagIdx, string cfgVendor, NormalizedTag outTag, string outAddr, string outKey, string outSym, Dictionary<string, ValueTuple<double, int, bool>> cand, Unit unitVar)
        {
            var ranked = cand
                .Where(kv => canonTagIdx.TryGetValue(kv.Key, out NormalizedTag t) && IsInputLike(t, cfgVendor))
                .OrderByDescending(kv => kv.Value.Item1).ThenBy(kv => kv.Value.Item2).ThenBy(kv => kv.Key, StringComparer.Ordinal)
                .ToList();
            if (ranked.Count == 0)
                return null;
            KeyValuePair<string, ValueTuple<double, int, bool>> best = ranked[0];
            NormalizedTag tag = canonTagIdx[best.Key];
            if (ranked.Count > 1 && ranked[1].Value.Item1 == best.Value.Item1 && !ReferenceEquals(canonTagIdx[ranked[1].Key], tag))
                warnings.Add($"[Ds2CsvEmitter] '{outSym}' ({outAddr}) 의 입력 후보가 같은 점수로 둘 이상입니다: {best.Key}, {ranked[1].Key} → {best.Key}");
            return FSharpOption<Tuple<NormalizedTag, double, int, bool>>.Some(Tuple.Create(tag, best.Value.Item1, best.Value.Item2, best.Value.Item3));
        }

        /// <summary>
        /// XGK model rows as CSV rows, field for field; a blank input or output address is taken
        /// from the tag whose symbol is the row's input/output name, when there is one.
        /// </summary>
        internal static FSharpList<CsvRow> xgkRowsToCsv(IEnumerable<XgkModelBuilder.Row> rows, NormalizedTag[] tags)
        {
            var bySymbol = new Dictionary<string, NormalizedTag>(StringComparer.OrdinalIgnoreCase);
            foreach (NormalizedTag t in tags)
                if (!string.IsNullOrWhiteSpace(t.originalSymbol))
                    bySymbol.TryAdd(t.originalSymbol, t);
            string AddressOf(string name, string address) =>
                !string.IsNullOrWhiteSpace(address) ? address : (!string.IsNullOrWhiteSpace(name) && bySymbol.TryGetValue(name, out NormalizedTag t) ? t.address : address ?? "");
            return ListModule.OfSeq(rows.Select(r => new CsvRow(r.flowName, r.workName, r.deviceName, r.systemName, r.apiName, r.inputName, AddressOf(r.inputName, r.inputAddress), r.outputName, AddressOf(r.outputName, r.outputAddress))));
        }
    }
}
