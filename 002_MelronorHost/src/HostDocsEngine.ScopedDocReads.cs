/*
 * Resolves documentation lookups and searches against a catalog filtered by scope, then shapes the
 * JSON by language profile (ds2/v1 or ds2/v2). A read flows readDocJson → readDocJsonForScope →
 * readDocJsonLegacy → BuildDocumentResult → BuildDocumentResponse, and a search flows
 * searchDocsJson → searchDocsJsonForScope → searchDocsJsonLegacy. Each outer layer checks the
 * version, then calls the inner layer with an empty version, then adds profile metadata and
 * adjusts the examples. Failures come back as an F# Result error holding a (code, message) pair.
 * In public scope, repository paths are stripped as the last step before success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Host;

public static partial class HostDocsEngine
{
    /// <summary>
    /// Finds one catalog descriptor for the requested id in up to three passes: a direct match, a
    /// match on a cleaned id, then a substring search. Returns a not-found error listing the valid
    /// ids, or a missing-file error when the descriptor's file is absent from disk.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<string, string>> BuildDocumentResult(bool isPublicMcp, FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath, Dictionary<string, string> examplesMap, string docIdRaw, string secRaw, Unit unitVar)
    {
        string text = ((!OptionModule.IsSome(buildCommitOpt)) ? null : buildCommitOpt.Value);
        // A null or blank id falls back to "SPEC-00". Otherwise the id is URL-unescaped,
        // NFC-normalized and given forward slashes, so "docs%2FSPEC-01.md" becomes
        // "docs/SPEC-01.md".
        string text2 = ((!(docIdRaw ?? "").Trim().Equals("")) ? Uri.UnescapeDataString(docIdRaw.Trim()).Normalize(NormalizationForm.FormC).Replace('\\', '/') : "SPEC-00");
        string text3 = text2.ToLowerInvariant();
        FSharpList<Tuple<string, string, string, string, string, FSharpList<string>>> descriptorsForScope = getDiataxisCatalogDescriptorsForScope(isPublicMcp);
        FSharpOption<Tuple<string, string, string, string, string, FSharpList<string>>> fSharpOption = ListModule.TryFind(new DocMatchPredicate(text2, text3), descriptorsForScope);
        FSharpOption<Tuple<string, string, string, string, string, FSharpList<string>>> fSharpOption2;
        if (!OptionModule.IsNone(fSharpOption))
        {
            FSharpOption<Tuple<string, string, string, string, string, FSharpList<string>>> found = fSharpOption;
            fSharpOption2 = FSharpOption<Tuple<string, string, string, string, string, FSharpList<string>>>.Some(found.Value);
        }
        else
        {
            // Second pass: strips at most one "docs/" or "wiki/" prefix and one ".md" suffix. For
            // example, "docs/SPEC-01.md" becomes "SPEC-01", and "docs/wiki/x" only loses "docs/".
            string text4 = text2.Trim();
            string str = (text4.StartsWith("docs/", global::System.StringComparison.OrdinalIgnoreCase) ? text4.Substring(5) : (text4.StartsWith("wiki/", global::System.StringComparison.OrdinalIgnoreCase) ? text4.Substring(5) : text4));
            string text5 = (str.EndsWith(".md", global::System.StringComparison.OrdinalIgnoreCase) ? str.Substring(0, str.Length - 3) : str);
            text4 = text5.ToLowerInvariant();
            fSharpOption = ListModule.TryFind(new CleanDocMatchPredicate(text5, text4), descriptorsForScope);
            if (!OptionModule.IsNone(fSharpOption))
            {
                FSharpOption<Tuple<string, string, string, string, string, FSharpList<string>>> found = fSharpOption;
                fSharpOption2 = FSharpOption<Tuple<string, string, string, string, string, FSharpList<string>>>.Some(found.Value);
            }
            else
            {
                // The substring fallback is skipped for ids shorter than 3 characters. In public
                // scope it is also skipped for ids matching the spec/doc patterns, such as
                // "spec01", "01_spec-02" or "doc-05". A pattern id only matches if no digit
                // follows the two digits, so "spec-012" does not match and still gets the
                // fallback.
                fSharpOption2 = (((!isPublicMcp || !(Regex.IsMatch(text4, "^(?:0[1235]_)?spec-?0[1235](?:$|[^0-9])") ? true : (Regex.IsMatch(text4, "^doc-?0[1235](?:$|[^0-9])") ? true : false))) && !(text4.Length < 3)) ? ListModule.TryFind(new LowerContainsAnyPredicate(text4), descriptorsForScope) : null);
            }
        }
        if (OptionModule.IsNone(fSharpOption2))
        {
            // The error message lists the first tuple element of every descriptor in scope.
            string validIds = string.Join(", ", ListModule.Map(CatalogDescriber.FirstItemSelectorInstance, descriptorsForScope));
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("DOCS-E404_DOCUMENT_NOT_FOUND", ((FSharpFunc<string, FSharpFunc<string, string>>)PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Document '%s' not found in canonical repository catalog. Valid document_id values: [%s]"))).Invoke(text2).Invoke(validIds)));
        }
        FSharpOption<Tuple<string, string, string, string, string, FSharpList<string>>> fSharpOption3 = fSharpOption2;
        // The tuple elements are passed to BuildDocumentResponse in a different order. The fifth
        // element is the repository-relative file path, which is resolved to a disk path below.
        string item = fSharpOption3.Value.Item2;
        string item2 = fSharpOption3.Value.Item5;
        string item3 = fSharpOption3.Value.Item1;
        string item4 = fSharpOption3.Value.Item4;
        string item5 = fSharpOption3.Value.Item3;
        FSharpFunc<string, string> fSharpFunc = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("Canonical document file '%s' is missing on disk."));
        string text6 = resolveRepoAssetPath.Invoke(item2);
        // The catalog can name a file that is not present on disk. That case gets its own error
        // code rather than the not-found error.
        if (!File.Exists(text6))
        {
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("DOCS-E404_FILE_MISSING", fSharpFunc.Invoke(item2)));
        }
        return BuildDocumentResponse(isPublicMcp, examplesMap, secRaw, text, item, item2, item3, item4, item5, text6, null);
    }

    /// <summary>
    /// Rejects unsupported versions; otherwise verStr plays no further part in the lookup.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
    internal static FSharpResult<JsonObject, Tuple<string, string>> readDocJsonLegacy(bool isPublicMcp, FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath, Dictionary<string, string> examplesMap, string docIdRaw, string secRaw, string verStr)
    {
        if (!isSupportedDocVersion(verStr))
        {
            // This error message lists the accepted version spellings.
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("DOCS-E404_VERSION_NOT_FOUND", ((FSharpFunc<string, string>)PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("Unsupported documentation version '%s'. Supported versions: DS2-SPEC-V1.1, DS2-SPEC-V2.0, ds2/v1, ds2/v2, 1.1.0, 2.0.0."))).Invoke(verStr)));
        }
        return BuildDocumentResult(isPublicMcp, buildCommitOpt, resolveRepoAssetPath, examplesMap, docIdRaw, secRaw, null);
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
    public static FSharpResult<JsonObject, Tuple<string, string>> searchDocsJsonForScope(bool isPublicMcp, FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath, string queryStr, string verStr, string catFilter, int maxLimit)
    {
        // The version is validated here. The inner search gets an empty version and no limit, so
        // language filtering, ranking and truncation all happen in this method.
        if (!isSupportedDocVersion(verStr))
        {
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("DOCS-E404_VERSION_NOT_FOUND", "Supported documentation: DS2-SPEC-V1.1/ds2/v1 and DS2-SPEC-V2.0/ds2/v2."));
        }
        FSharpResult<JsonObject, Tuple<string, string>> fSharpResult = searchDocsJsonLegacy(isPublicMcp, buildCommitOpt, resolveRepoAssetPath, queryStr, "", catFilter, int.MaxValue);
        if (fSharpResult.Tag != 0)
        {
            // Returns the inner error again, with the same code and message.
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(fSharpResult.ErrorValue);
        }
        JsonObject resultValue = fSharpResult.ResultValue;
        setDocumentMetadata(resultValue);
        FSharpOption<string> binding = requestedLanguage(verStr);
        // requestedLanguage gives None when no explicit profile is implied. Matches are filtered
        // for that language, then stably sorted by the ranker.
        JsonArray jsonArray = resultValue["matches"].AsArray();
        FSharpList<JsonNode> list = ListModule.SortBy(new LanguageRanker(binding), ListModule.Filter(new LanguageFilter(binding), SeqModule.ToList(jsonArray)));
        jsonArray = new JsonArray();
        FSharpList<JsonNode> fSharpList = ListModule.Truncate(maxLimit, list);
        // Walks the F# list to its end (an empty list's tail is null). Each node is deep-cloned
        // because it still belongs to the old array, and a JsonNode can have only one parent.
        for (FSharpList<JsonNode> fSharpList2 = fSharpList.TailOrNull; fSharpList2 != null; fSharpList2 = fSharpList.TailOrNull)
        {
            JsonNode item = fSharpList.HeadOrDefault;
            jsonArray.Add(item.DeepClone());
            fSharpList = fSharpList2;
        }
        resultValue["matches"] = jsonArray;
        // totalMatches counts filtered matches before truncation, and returnedCount counts after
        // it. With 12 filtered matches and maxLimit 5, these are 12 and 5.
        resultValue["totalMatches"] = JsonValue.Create(list.Length);
        resultValue["returnedCount"] = JsonValue.Create(jsonArray.Count);
        // With no explicit language, the response is labeled as ds2/v2, version "DS2-SPEC-V2.0".
        // Its profileSelection then marks v2 as preferred.
        string text = ((!OptionModule.IsSome(binding)) ? "ds2/v2" : binding.Value);
        setProfileMetadata(text, resultValue);
        resultValue["version"] = JsonValue.Create(string.Equals(text, "ds2/v2") ? "DS2-SPEC-V2.0" : "DS2-SPEC-V1.1");
        resultValue["profileSelection"] = JsonValue.Create((!OptionModule.IsNone(binding)) ? "EXPLICIT_VERSION" : "V2_PREFERRED_WITH_LEGACY_REFERENCES");
        if (isPublicMcp)
        {
            // Runs after all metadata is set, so nothing written later can bring repo paths back
            // into public output.
            stripRepoPathsForPublic(resultValue);
        }
        return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(resultValue);
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
    public static FSharpResult<JsonObject, Tuple<string, string>> searchDocsJson(FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath, string queryStr, string verStr, string catFilter, int maxLimit)
    {
        // Non-public wrapper: repo paths are kept in the result.
        return searchDocsJsonForScope(isPublicMcp: false, buildCommitOpt, resolveRepoAssetPath, queryStr, verStr, catFilter, maxLimit);
    }

    public static bool attachesPresetExamplesByDefault(string documentId)
    {
        // The comparison is ordinal, so the id must match "AI-IMAGE-KIT" exactly, including case.
        // Intake contracts also get false.
        if (!string.Equals(documentId, "AI-IMAGE-KIT", global::System.StringComparison.Ordinal))
        {
            return !isIntakeContract(documentId);
        }
        return false;
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
    public static FSharpResult<JsonObject, Tuple<string, string>> readDocJsonForScope(bool isPublicMcp, FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath, Dictionary<string, string> examplesMap, string docIdRaw, string secRaw, string verStr)
    {
        // The version is checked here, and an empty version is passed to the legacy read. The
        // requested profile is then applied below, against the languageVersion the document
        // reports.
        if (!isSupportedDocVersion(verStr))
        {
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("DOCS-E404_VERSION_NOT_FOUND", "Supported documentation: DS2-SPEC-V1.1/ds2/v1 and DS2-SPEC-V2.0/ds2/v2."));
        }
        FSharpResult<JsonObject, Tuple<string, string>> fSharpResult = readDocJsonLegacy(isPublicMcp, buildCommitOpt, resolveRepoAssetPath, examplesMap, docIdRaw, secRaw, "");
        if (fSharpResult.Tag != 0)
        {
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(fSharpResult.ErrorValue);
        }
        JsonObject resultValue = fSharpResult.ResultValue;
        setDocumentMetadata(resultValue);
        string text = resultValue["languageVersion"].GetValue<string>();
        // A missing or null repoPath becomes "". The bridge and intake checks then see an empty
        // path rather than failing on null.
        string text2 = ((!resultValue.ContainsKey("repoPath") || Operators.op_Equality(resultValue["repoPath"], null)) ? "" : resultValue["repoPath"].GetValue<string>());
        FSharpOption<string> binding = requestedLanguage(verStr);
        if (OptionModule.IsSome(binding))
        {
            FSharpOption<string> fSharpOption = binding;
            string value = fSharpOption.Value;
            // An explicit profile that differs from the document's own profile is rejected, unless
            // the path is a cross-version bridge document. So a ds2/v1 document reaches the v2
            // branch below only as a bridge document.
            if (!string.Equals(text, value) && !isCrossVersionBridgeDoc(text2))
            {
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("DOCS-E404_VERSION_NOT_FOUND", "Document profile mismatch. For ds2/v2 read ST-EXPR-SPEC, AI-ST-KIT, AI-IMAGE-KIT or grammar/ds2-v2.ebnf; legacy documents remain ds2/v1."));
            }
        }
        // v2 intake contracts lose all four example fields and get no replacements.
        if (string.Equals(text, "ds2/v2") && isIntakeContract(text2))
        {
            FSharpList<string> fSharpList = FSharpList<string>.Cons("exampleDetails", FSharpList<string>.Cons("minimalStarterExample", FSharpList<string>.Cons("starterTemplate", FSharpList<string>.Cons("examples", FSharpList<string>.Empty))));
            // Walks the F# list of key names until its tail is null, removing each key.
            for (FSharpList<string> fSharpList2 = fSharpList.TailOrNull; fSharpList2 != null; fSharpList2 = fSharpList.TailOrNull)
            {
                string headOrDefault = fSharpList.HeadOrDefault;
                resultValue.Remove(headOrDefault);
                fSharpList = fSharpList2;
            }
        }
        else if (string.Equals(text, "ds2/v2") || Operators.op_Equality(binding, FSharpOption<string>.Some("ds2/v2")))
        {
            resultValue.Remove("exampleDetails");
            resultValue.Remove("minimalStarterExample");
            resultValue.Remove("starterTemplate");
            resultValue["examples"] = new JsonArray(JsonValue.Create("examples/st-expression/st-conditions-v2.ds2"), JsonValue.Create("examples/st-expression/fractal-cell-v2.ds2"), JsonValue.Create("examples/st-expression/robot-assembly-cell-v2.ds2"), JsonValue.Create("examples/st-expression/array-hoist-v2.ds2"));
            string item = resolveRepoAssetPath.Invoke("examples/st-expression/st-conditions-v2.ds2");
            // If the starter file is missing, minimalStarterExample and starterTemplate stay
            // removed, while the examples list is still set.
            if (File.Exists(item))
            {
                JsonObject jsonObject = new JsonObject();
                jsonObject["id"] = JsonValue.Create("examples/st-expression/st-conditions-v2.ds2");
                jsonObject["name"] = JsonValue.Create("st-conditions-v2.ds2");
                jsonObject["title"] = JsonValue.Create("ST 조건식 기본 예제");
                jsonObject["source"] = JsonValue.Create(File.ReadAllText(item, Encoding.UTF8));
                setProfileMetadata("ds2/v2", jsonObject);
                resultValue["minimalStarterExample"] = jsonObject;
                // The same JsonObject cannot sit under two parents, so the template gets a deep
                // clone.
                resultValue["starterTemplate"] = jsonObject.DeepClone();
            }
        }
        if (isPublicMcp)
        {
            // Stripping comes last, after the example fields, which can contain repo paths, have
            // been added.
            stripRepoPathsForPublic(resultValue);
        }
        return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(resultValue);
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
    public static FSharpResult<JsonObject, Tuple<string, string>> readDocJson(FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath, Dictionary<string, string> examplesMap, string docIdRaw, string secRaw, string verStr)
    {
        // Non-public wrapper over the scoped read: it uses the non-public catalog and keeps repo
        // paths.
        return readDocJsonForScope(isPublicMcp: false, buildCommitOpt, resolveRepoAssetPath, examplesMap, docIdRaw, secRaw, verStr);
    }
}
