using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // Search core of melronor.library.search (written from its callers: ValidateAndSearch, the
    // closures in HostLibrary.14/15 and the helpers in HostLibrary.4/5).
    public static partial class HostLibrary
    {
        // Plainest patterns serving StripEquipSuffix / StripProcessPrefix / NonRoleWordPredicate;
        // the original patterns are not in the code. The process prefixes are the process terms
        // BuildSearchGuidance lists; the role words are the roles its clarification question names.
        internal static readonly Regex equipSuffixRe = new Regex("(기|장치|설비)$");
        internal static readonly Regex procPrefixRe = new Regex("^(co2|fiber|파이버|uv|자외선|femtosecond|펨토초|picosecond|피코초|ultrasonic|초음파|tig|mig|mag|plasma|플라즈마|hydraulic|유압|pneumatic|공압|servo|서보|nitrogen|질소|green|그린)");
        internal static readonly Regex procRoleWordRe = new Regex("^(이송|로봇|가공|검사)$");

        internal static string[] SplitSearchWords(string norm) => norm.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        internal sealed partial class RecordBuilderClosure
        {
            // (order, asset, primary, primaryCompact, aliasText, aliasCompact, hay, hayCompact)
            public override Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>> Invoke(int order, JsonObject asset)
            {
                string id = GetLowerStringField(asset, "id");
                string primary = NormalizeSearchText(string.Join(" ", id, GetFieldValue(asset, null, "label", "label"), GetFieldValue(asset, null, "name", "name")));
                string aliases = "";
                if (asset.ContainsKey("aliases") && ((JsonNode)asset)["aliases"] is JsonArray arr)
                    aliases = string.Join(" ", arr.Where(n => n != null && n.GetValueKind() == JsonValueKind.String).Select(n => n.GetValue<string>()));
                string aliasText = NormalizeSearchText(string.Join(" ", aliases, string.Join(" ", GetCategoryKeywords(id))));
                string hay = NormalizeSearchText(string.Join(" ", primary, aliasText, GetFieldValue(asset, null, "category", "category"), GetFieldValue(asset, null, "description", "description")));
                return new Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>(
                    order, asset, primary, primary.Replace(" ", ""), aliasText, aliasText.Replace(" ", ""), hay, new Tuple<string>(hay.Replace(" ", "")));
            }
        }

        /// <summary>Nearest-candidate entry: (matched word count, id, label, category, matched words); None when no word matches.</summary>
        internal static FSharpOption<Tuple<int, string, string, string, string[]>> TryMakeCandidate(string[] candidateWords, JsonObject asset, Unit unitVar)
        {
            var doc = RecordBuilderClosure.Default.Invoke(0, asset);
            string hay = doc.Item7, hayCompact = doc.Rest.Item1;
            string[] matched = candidateWords.Where(w => ContainsSearchTerm(equipSuffixRe, procPrefixRe, hay, hayCompact, w)).ToArray();
            if (matched.Length == 0)
                return null;
            return FSharpOption<Tuple<int, string, string, string, string[]>>.Some(new Tuple<int, string, string, string, string[]>(
                matched.Length, GetFieldValue(asset, null, "id", "id"), GetFieldValue(asset, null, "label", "label"), GetFieldValue(asset, null, "category", "category"), matched));
        }

        internal static FSharpResult<JsonObject, Tuple<string, string>> lkb(int limit, string q, int offset, string cat, FSharpResult<Bundle, string> resolved, Unit unitVar)
        {
            Bundle release = resolved.ResultValue;
            var preparedDocs = preparedDocsCache.GetOrAdd(release.ManifestSha256 ?? "", _ =>
                ArrayModule.MapIndexed<JsonObject, Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>>(
                    RecordBuilderClosure.Default, release.CatalogItems.OfType<JsonObject>().ToArray()));

            string normQ = NormalizeSearchText(q);
            string wantedCategory = NormalizeSearchText(cat);
            string[] words = SplitSearchWords(normQ);
            var effectiveWords = new FSharpRef<string[]>(words);
            var matches = FilterDocuments(equipSuffixRe, procPrefixRe, wantedCategory, preparedDocs, words);
            // With no hit, the generic role words (이송/로봇/가공/검사) are dropped and the search retried.
            if (matches.Length == 0 && words.Length > 1)
            {
                string[] nonRole = ArrayModule.Filter(new NonRoleWordPredicate(procRoleWordRe), words);
                if (nonRole.Length > 0 && nonRole.Length < words.Length)
                {
                    effectiveWords.contents = nonRole;
                    matches = FilterDocuments(equipSuffixRe, procPrefixRe, wantedCategory, preparedDocs, nonRole);
                }
            }
            var sorted = ArrayModule.SortWith(new RecordOrderComparer(equipSuffixRe, procPrefixRe, effectiveWords), matches);
            var page = sorted.Skip(offset).Take(limit).ToArray();

            var items = new JsonArray();
            foreach (var d in page)
                items.Add(d.Item2.DeepClone());
            var result = new JsonObject();
            var queryInfo = new JsonObject();
            queryInfo["q"] = JsonValue.Create(q);
            queryInfo["normalizedQuery"] = JsonValue.Create(normQ);
            queryInfo["category"] = JsonValue.Create(cat);
            queryInfo["limit"] = JsonValue.Create(limit);
            queryInfo["offset"] = JsonValue.Create(offset);
            result["query"] = queryInfo;
            result["total"] = JsonValue.Create(sorted.Length);
            result["returned"] = JsonValue.Create(page.Length);
            result["nextOffset"] = offset + page.Length < sorted.Length ? JsonValue.Create(offset + page.Length) : null;
            result["items"] = items;
            if (sorted.Length == 0 && words.Length > 0)
                BuildSearchGuidance(q, normQ, words, wantedCategory, preparedDocs, result, null);
            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(result);
        }
    }
}
