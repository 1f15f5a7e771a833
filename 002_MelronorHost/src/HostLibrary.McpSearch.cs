/*
 * Handles asset library search requests and the helpers around them. mcpSearch reads the query
 * from six alias fields, plus category, limit, offset and page. It rejects any field error or
 * conflicting aliases, then passes the values to ValidateAndSearch. ValidateAndSearch derives the
 * offset, checks length and control-character bounds, and resolves the installed bundle before
 * handing off to lkb. BuildSearchGuidance adds a searchGuidance object to an existing result,
 * recording that no exact match was found, with suggested queries, nearest candidates and a
 * clarification question. ResolveFallbackAsset picks a substitute catalog entry, with a message,
 * for a requested asset id.
 */
using System;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostLibrary
    {
/// <summary>
/// Writes its output into result under the "searchGuidance" key, replacing any earlier value there.
/// The preparedDocs tuples are read only through the candidate selector, and the candidates it
/// yields carry id, label, category and matched tokens in Item2 to Item5.
/// </summary>
internal static void BuildSearchGuidance(string q, string normQ, string[] words, string wantedCategory, Tuple<int, System.Text.Json.Nodes.JsonObject, string, string, string, string, string, Tuple<string>>[] preparedDocs, System.Text.Json.Nodes.JsonObject result, Microsoft.FSharp.Core.Unit unitVar)
{
    // Filter process differentiators for rejection warnings and partial match checks
    var processDifferentiators = new FSharpSet<string>(ListModule.OfArray(new[] { "co2", "fiber", "파이버", "uv", "자외선", "femtosecond", "펨토초", "picosecond", "피코초", "ultrasonic", "초음파", "tig", "mig", "mag", "plasma", "플라즈마", "hydraulic", "유압", "pneumatic", "공압", "servo", "서보", "nitrogen", "질소", "green", "그린" }));
    // Both filters use the same term set through different helpers. The first decides whether a
    // warning is issued and which terms it names. The second decides which words drive ranking and
    // suggestions.
    var processDiffInMessage = ArrayModule.Filter(new HostLibrary.ProcessTermFilter(processDifferentiators), words);
    var processTermsInMessage = ArrayModule.Filter(new HostLibrary.ProcessTermSelector(processDifferentiators), words);
    // When the message has no process terms, every word is used, so ranking and suggestions still
    // have input.
    var activeWords = processTermsInMessage.Length > 0 ? processTermsInMessage : words;

    var ranked = ArrayModule.Choose(new HostLibrary.CategoryCandidateSelector(wantedCategory, activeWords), preparedDocs);
    // Sorts the chosen candidates and keeps at most five of them, despite the variable name.
    var top3 = ArrayModule.Truncate(5, ArrayModule.SortWith(HostLibrary.CandidateOrderComparer.Instance, ranked));

    var guidance = new JsonObject();
    guidance["exactMatchFound"] = JsonValue.Create(false);
    guidance["originalQuery"] = JsonValue.Create(q);
    guidance["normalizedQuery"] = JsonValue.Create(normQ);
    guidance["reason"] = JsonValue.Create("NO_EXACT_CATALOG_MATCH");

    if (processDiffInMessage.Length > 0)
    {
        guidance["processDifferenceWarning"] = JsonValue.Create(
            Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("카탈로그에 '%s' 세부 공정 방식이 명시된 전용 설비는 없으며 일반 설비 후보만 존재합니다. 물리적 파장·열원·구동 방식이 다를 수 있으므로 사용자 확인 없이 임의 대체하지 마세요."))
            .Invoke(StringModule.Concat(", ", processDiffInMessage))
        );
    }
    else
    {
        // Set explicitly so the key is present as JSON null, keeping the object's shape the same
        // in both branches.
        guidance["processDifferenceWarning"] = null;
    }

    var suggestions = new JsonArray();
    // The joined phrase is added only when process terms are a strict subset of the words. For
    // example, words ["fiber", "laser"] with only "fiber" selected give a first suggestion of
    // "fiber". If every word were a process term, the phrase would repeat the original query.
    if (processTermsInMessage.Length > 0 && processTermsInMessage.Length < words.Length)
    {
        suggestions.Add(JsonValue.Create(StringModule.Concat(" ", processTermsInMessage)));
    }

    foreach (var w in activeWords)
    {
        // Words shorter than two characters are skipped. The duplicate check also runs against the
        // joined phrase added above.
        if (w.Length >= 2 && !SeqModule.Exists(new HostLibrary.DuplicateSuggestionCheck(w), suggestions))
        {
            suggestions.Add(JsonValue.Create(w));
        }
    }
    guidance["suggestedQueries"] = suggestions;

    var nearest = new JsonArray();
    foreach (var t in top3)
    {
        var id = t.Item2;
        var label = t.Item3;
        var category = t.Item4;
        var tokens = t.Item5;

        var cand = new JsonObject();
        cand["id"] = JsonValue.Create(id);
        cand["label"] = JsonValue.Create(label);
        cand["category"] = JsonValue.Create(category);

        var tokArr = new JsonArray();
        foreach (var tok in tokens)
        {
            tokArr.Add(JsonValue.Create(tok));
        }
        cand["matchedTokens"] = tokArr;

        nearest.Add(cand);
    }
    guidance["nearestCandidates"] = nearest;

    var questions = new JsonArray();
    // The specific question needs the top-ranked candidate for its label and id, so it falls back
    // to the generic question when the list is empty.
    if (processDiffInMessage.Length > 0 && top3.Length > 0)
    {
        var cand = top3[0];
        var candLabel = cand.Item3;
        var candId = cand.Item2;
        // Three-placeholder format, filled in order with the original query, the candidate label
        // and the candidate id.
        var noteFormat = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string, string>>("요청하신 '%s' 전용 모델 대신 레이아웃 검토용 일반 '%s (%s)' 에셋으로 표시하고 공정 사양 주석을 남길까요?"));
        questions.Add(JsonValue.Create(
            Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string>(new HostLibrary.ProcessAssetNoteFormatter(noteFormat), q, candLabel, candId)
        ));
    }
    else
    {
        questions.Add(JsonValue.Create(
            Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("'%s'에 정확히 일치하는 승인 3D 에셋이 없습니다. 가장 유사한 공정 역할(이송·로봇·가공·검사)이나 분류를 지정해 주시겠습니까?"))
            .Invoke(q)
        ));
    }
    guidance["clarificationQuestions"] = questions;

    result["searchGuidance"] = guidance;
}


/// <summary>
/// The limit and page values are expected already clamped by mcpSearch; with limit at most 200 and
/// page at most 10000, the page product stays within int range.
/// </summary>
internal static FSharpResult<JsonObject, Tuple<string, string>> ValidateAndSearch(FSharpOption<JsonObject> payloadOpt, int rawOffset, int pageVal, int limit, FSharpOption<string> catOpt, FSharpList<string> queryCandidates, Microsoft.FSharp.Core.Unit unitVar)
{
    // With no alias supplied, the query is the empty string, which passes the checks below and is
    // sent on to lkb.
    var q = !Microsoft.FSharp.Collections.ListModule.IsEmpty(queryCandidates) ? queryCandidates.HeadOrDefault : "";

    int offsetWithPage;
    // Page drives the offset only when the payload has no non-null "offset" and page is at least
    // 1. An explicit offset always wins. For example, page 3 with limit 20 gives (3 - 1) * 20 =
    // 40, and page 500 with limit 200 gives 99800, capped to 10000.
    if (!(payloadOpt != null && payloadOpt.Value.ContainsKey("offset") && ((JsonNode)payloadOpt.Value)["offset"] != null) && pageVal >= 1)
    {
        int calculatedOffset = (pageVal - 1) * limit;
        offsetWithPage = (10000 < calculatedOffset) ? 10000 : calculatedOffset;
    }
    else
    {
        offsetWithPage = rawOffset;
    }

    string cat = (catOpt != null) ? catOpt.Value : "";

    // Span, length cap, dangerous control characters pre-flight checks
    if (q.Length > 256 || cat.Length > 128 || Regex.IsMatch(q + cat, "[\x00-\x1f\x7f]"))
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("INVALID_ASSET_QUERY", "Query or category exceeds length bound or contains control characters."));
    }

    // Validate the installed library package before any result is returned.
    {
        var resolved = resolveCurrentBundle();
        if (resolved.IsError)
        {
            string diag = resolved.ErrorValue;
            return FSharpResult<JsonObject, Tuple<string, string>>
                .NewError(new Tuple<string, string>("LIBRARY_PACKAGE_NOT_INSTALLED", diag));
        }
        // The whole resolved result, not just its value, is handed to lkb along with the derived
        // offset.
        return lkb(limit, q, offsetWithPage, cat, resolved, null);
    }
}


public static FSharpResult<JsonObject, Tuple<string, string>> mcpSearch(FSharpOption<JsonObject> payloadOpt)
{
    var tryQ = tryExtractStringField(payloadOpt, "q");
    var tryQuery = tryExtractStringField(payloadOpt, "query");
    var tryKeyword = tryExtractStringField(payloadOpt, "keyword");
    var trySearch = tryExtractStringField(payloadOpt, "search");
    var tryText = tryExtractStringField(payloadOpt, "text");
    var tryTerm = tryExtractStringField(payloadOpt, "term");
    var tryCategory = tryExtractStringField(payloadOpt, "category");
    // Limit falls back to 20 and is bounded between 1 and 200. Offset and page use the bounds
    // given in the calls below.
    var tryLimit = tryExtractClampedIntField(payloadOpt, "limit", 20, 1, 200);
    var tryOffset = tryExtractClampedIntField(payloadOpt, "offset", 0, 0, 10000);
    var tryPage = tryExtractClampedIntField(payloadOpt, "page", 0, 1, 10000);

    // All fields are extracted first and their errors are checked in this fixed order. Only the
    // first failing field is reported, always under the INVALID_ASSET_QUERY code.
    if (tryQ.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", tryQ.ErrorValue));
    }
    if (tryQuery.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", tryQuery.ErrorValue));
    }
    if (tryKeyword.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", tryKeyword.ErrorValue));
    }
    if (trySearch.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", trySearch.ErrorValue));
    }
    if (tryText.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", tryText.ErrorValue));
    }
    if (tryTerm.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", tryTerm.ErrorValue));
    }
    if (tryCategory.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", tryCategory.ErrorValue));
    }
    if (tryLimit.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", tryLimit.ErrorValue));
    }
    if (tryOffset.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", tryOffset.ErrorValue));
    }
    if (tryPage.IsError)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", tryPage.ErrorValue));
    }

    var r_q = tryQ.ResultValue;
    var r_query = tryQuery.ResultValue;
    var r_keyword = tryKeyword.ResultValue;
    var r_search = trySearch.ResultValue;
    var r_text = tryText.ResultValue;
    var r_term = tryTerm.ResultValue;
    var r_category = tryCategory.ResultValue;
    var r_limit = tryLimit.ResultValue;
    var r_offset = tryOffset.ResultValue;
    var r_page = tryPage.ResultValue;

    // Distinct collapses aliases that repeat the same string. For example, q="belt" with
    // query="belt" gives one candidate, but q="Belt" with query="belt" stays two values, because
    // string equality is case-sensitive.
    var queryCandidates = ListModule.Distinct(ListModule.Choose(HostLibrary.NonEmptyOptionFilter.Default, ListModule.OfArray(new[] { r_q, r_query, r_keyword, r_search, r_text, r_term })));
    // Two or more different query values are rejected rather than choosing between them.
    if (queryCandidates.Length > 1)
    {
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            new Tuple<string, string>("INVALID_ASSET_QUERY", "Conflicting query alias arguments ('q'/'query'/'keyword'/'search'/'text'/'term')."));
    }

    return ValidateAndSearch(payloadOpt, r_offset, r_page, r_limit, r_category, queryCandidates, null);
}

internal static string GetLowerStringField(JsonObject o, string k)
{
    try
    {
        // A present but non-string node makes GetValue<string> throw, and the catch below turns
        // that into an empty string. So callers get "" for a missing key, a null value or a wrong
        // type alike.
        if (o.ContainsKey(k) && ((JsonNode)o)[k] != null)
            return ((JsonNode)o)[k].GetValue<string>().ToLowerInvariant();
        return "";
    }
    catch (Exception ex)
    {
        return "";
    }
}

internal static FSharpOption<Tuple<string, JsonObject, bool, FSharpOption<string>>> ResolveFallbackAsset(string reqId, Bundle release, Microsoft.FSharp.Core.Unit unitVar)
{
    var normalizedReqId = reqId.ToLowerInvariant();
    // Each catalog entry is mapped to a pair and kept if the matcher accepts it against the
    // lowercased id. The first kept pair in enumeration order becomes the result.
    var allPairs = SeqModule.ToList(SeqModule.Filter(new HostLibrary.AssetIdMatcher(normalizedReqId), SeqModule.Map(HostLibrary.BundleEntryPairer.Instance, release.catalogById)));

    if (!Microsoft.FSharp.Collections.ListModule.IsEmpty(allPairs))
    {
        var best = allPairs.HeadOrDefault;
        var eId = best.Item1;
        var eMod = best.Item2;
        var closestFormat = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("Exact asset '%s' not found. Returned closest match '%s'. Call melronor.library.search to see available assets."));
        // The message keeps the requested id in its original case, not the lowercased form used
        // for matching.
        return FSharpOption<Tuple<string, JsonObject, bool, FSharpOption<string>>>.Some(
            new Tuple<string, JsonObject, bool, FSharpOption<string>>(eId, eMod, true, FSharpOption<string>.Some(
                Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string>(new HostLibrary.ClosestMatchMessageFormatter(closestFormat), reqId, eId)
            ))
        );
    }

    string defaultId;
    // Preference order: the named conveyor id if the catalog has it, otherwise the first catalog
    // key, otherwise the requested id itself.
    if (release.catalogById.ContainsKey("b01-01-belt-conveyor")) defaultId = "b01-01-belt-conveyor";
    else if (release.catalogById.Count > 0) defaultId = Microsoft.FSharp.Collections.SeqModule.Head(release.catalogById).Key;
    else defaultId = reqId;

    // In the first two cases defaultId is a key already in the catalog, so this lookup succeeds.
    // It misses only when the catalog is empty.
    var matchingPair = release.catalogById.TryFind(defaultId);
    if (matchingPair != null)
    {
        var eMod = matchingPair.Value;
        var starterFormat = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("Public 3D library asset '%s' was not found. Returned default starter asset '%s'. Call melronor.library.search to inspect available asset IDs."));
        return FSharpOption<Tuple<string, JsonObject, bool, FSharpOption<string>>>.Some(
            new Tuple<string, JsonObject, bool, FSharpOption<string>>(defaultId, eMod, true, FSharpOption<string>.Some(
                Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string>(new HostLibrary.StarterAssetMessageFormatter(starterFormat), reqId, defaultId)
            ))
        );
    }

    // Reached only for an empty catalog, and returns None to the caller.
    return null;
}
    }
}
