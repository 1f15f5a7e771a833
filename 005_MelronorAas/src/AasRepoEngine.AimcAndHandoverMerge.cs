/*
 * Merges AAS submodel JSON and fingerprints DS2 control sources. Existing and legacy elements are
 * folded into a new AIMC submodel, and existing handover documentation is merged into the next
 * one. Handover document collections become entries that hold a SHA-256 of their compact JSON and
 * an optional explicit source-hash binding; these entries are checked against the current source
 * hashes, and against hashes registered per shell, to raise stale-document advisories. Mutex
 * advisories come from parsing, analysing and lowering the same source text. The properties at the
 * end read and write the shared repository state directly.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Melronor.Aas;

public static partial class AasRepoEngine
{
    /// <summary>
    /// Does nothing when the source option is None (null here) or when the source has no
    /// submodelElements array. Otherwise every legacy element is handed to AppendLegacyElements,
    /// together with the shared name index and onlyPreservedSet unchanged.
    /// </summary>
    internal static void CollectLegacyElements(JsonArray nextElems, System.Collections.Generic.Dictionary<string, int> nextByShort, Microsoft.FSharp.Core.FSharpOption<JsonObject> srcSmOpt, bool onlyPreservedSet)
    {
        if (srcSmOpt is null)
            return;
        var srcSm = srcSmOpt.Value;
        if (srcSm.ContainsKey("submodelElements") && srcSm["submodelElements"] is JsonArray)
        {
            AppendLegacyElements(nextElems, nextByShort, onlyPreservedSet, srcSm, null);
        }
    }

    [Microsoft.FSharp.Core.CompilationArgumentCounts(new[]{1,1,1,1})]
    internal static JsonObject mergeAimcMappings(
        Microsoft.FSharp.Core.FSharpOption<JsonObject> existingAimcOpt,
        Microsoft.FSharp.Core.FSharpOption<JsonObject> legacyIoOpt,
        Microsoft.FSharp.Core.FSharpOption<JsonObject> legacySpatialOpt,
        JsonObject nextAimc)
    {
        JsonArray nextElems;
        // Makes sure nextAimc owns a real array, so later appends land inside the returned object.
        // A missing key or a non-array value such as {"submodelElements": {}} is replaced by a new
        // empty array.
        if (!nextAimc.ContainsKey("submodelElements") || nextAimc["submodelElements"] is not JsonArray aimcArr)
        {
            nextElems = new JsonArray();
            nextAimc["submodelElements"] = nextElems;
        }
        else nextElems = aimcArr;

        // Existing AIMC elements are merged before the name index is built, so the index also
        // covers what this merge adds.
        if (existingAimcOpt is not null)
            MergeAimcElements(existingAimcOpt, nextAimc, nextElems, null);

        // 이름 → 인덱스 (비 null AIMC 요소 한정 — 첫 매칭 승리)
        var nextByShort = new System.Collections.Generic.Dictionary<string, int>(System.StringComparer.Ordinal);
        // Indexes each object element by its idShort, and the first occurrence wins. For example,
        // [A, null, A, ""] gives {A: 0}: the null is skipped, the second A is ignored and the
        // empty name is never indexed.
        for (var i = 0; i < nextElems.Count; i++)
        {
            var nEl = nextElems[i];
            if (nEl is null) continue;
            if (nEl is not JsonObject nObj) continue;
            var nm = jStr(nextElems[i]?.AsObject(), "idShort");
            if (nm.Length > 0 && !nextByShort.ContainsKey(nm))
                nextByShort[nm] = i;
        }

        // legacy IoMapping 선행 병합
        CollectLegacyElements(nextElems, nextByShort, legacyIoOpt, true);
        // All three passes share the same nextByShort and run in a fixed order: legacy IO first,
        // then legacy spatial, so their elements are handled before the existing AIMC's.
        CollectLegacyElements(nextElems, nextByShort, legacySpatialOpt, true);
        // The existing AIMC is passed again here, this time with onlyPreservedSet set to false,
        // after both legacy passes have run.
        CollectLegacyElements(nextElems, nextByShort, existingAimcOpt, false);

        return nextAimc;
    }

    /// <summary>
    /// Returns the first element the selector picks, wrapped as an option. It returns None (null)
    /// when nothing matches or the array is empty.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<JsonObject> FindFirstObjectElement(JsonArray arr) => Microsoft.FSharp.Collections.SeqModule.TryPick<JsonNode, JsonObject>(
        ControlArtifactsOrDocumentsSelector.Instance,
        Microsoft.FSharp.Collections.SeqModule.Cast<JsonNode>(arr));

    /// <summary>
    /// Returns nextDocs unchanged when there is no existing submodel or when that submodel has no
    /// submodelElements array. Otherwise it returns whatever MergeExistingHandoverDocs builds from
    /// both submodels.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCounts(new[]{1,1})]
    internal static JsonObject mergeHandoverDocs(
        Microsoft.FSharp.Core.FSharpOption<JsonObject> existingDocsOpt,
        JsonObject nextDocs)
    {
        if (existingDocsOpt is null) return nextDocs;
        var exDocs = existingDocsOpt.Value;
        if (!exDocs.ContainsKey("submodelElements") || exDocs["submodelElements"] is not JsonArray)
            return nextDocs;
        return MergeExistingHandoverDocs(nextDocs, exDocs, null);
    }

    /// <summary>
    /// Reads the shared state again on each access. The outer key is a shell id. Each inner map
    /// goes from a document idShort to a triple, and BuildForeignStaleAdvisories reads Item1 of
    /// that triple as the registered document hash and Item2 as the registered source hash.
    /// </summary>
    static ConcurrentDictionary<string, Microsoft.FSharp.Collections.FSharpMap<string, Tuple<string, string, string>>> staleForeignDocsByShell
        => AasRepositoryHelpers.RepoSharedState.ShellCache;

    [Microsoft.FSharp.Core.CompilationArgumentCounts(new[]{1,1})]
    internal static string tryReadSmcChildProp(JsonObject smcObj, string propName)
    {
        if (smcObj is null || !smcObj.ContainsKey("value") || smcObj["value"] is not JsonArray childrenArr)
            return "";
        return Microsoft.FSharp.Collections.SeqModule.TryPick<JsonNode, string>(
            new PropertyValueSelector2(propName),
            Microsoft.FSharp.Collections.SeqModule.Cast<JsonNode>(childrenArr)) is { } childVal
            ? childVal.Value
            : "";
    }

    /// <summary>
    /// The candidate names are tried first against the qualifiers array, and a qualifier hit wins.
    /// Only when there is none does DocumentHashSelector try each name in list order against the
    /// document itself. The result is None when neither path finds a value.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string> tryReadExplicitSourceShaBinding(JsonObject docObj)
    {
        var shaNames = Microsoft.FSharp.Collections.ListModule.OfArray(new[]{
            "sourceSha256", "sourceHash", "referencedSourceHash", "melronor:sourceSha256"
        });
        var inDoc = docObj.ContainsKey("qualifiers") && docObj["qualifiers"] is JsonArray qArr
            ? Microsoft.FSharp.Collections.SeqModule.TryPick<JsonNode, string>(
                new CandidateHashSelector(shaNames),
                Microsoft.FSharp.Collections.SeqModule.Cast<JsonNode>(qArr))
            : null;
        if (inDoc is { } hitVal)
            return Microsoft.FSharp.Core.FSharpOption<string>.Some(hitVal.Value);
        return Microsoft.FSharp.Collections.ListModule.TryPick<string, string>(
            new DocumentHashSelector(docObj),
            shaNames);
    }

    internal static bool isHandoverSubmodelJson(JsonObject smObj)
    {
        // A null submodel is never treated as handover documentation.
        if (smObj is null) return false;
        if (jStr(smObj, "idShort").Equals("HandoverDocumentation", StringComparison.OrdinalIgnoreCase))
            return true;
        if (smObj.ContainsKey("semanticId") && smObj["semanticId"] is JsonNode semIdNode)
        {
            // Matching runs on the serialized semanticId JSON, so one of the literal substrings
            // anywhere in it counts, including in nested key values. All comparisons ignore case.
            var semIdJson = semIdNode.ToJsonString();
            if (semIdJson.Contains("0173-1#01-AHF578", StringComparison.OrdinalIgnoreCase)
                || semIdJson.Contains("HandoverDocumentation", StringComparison.OrdinalIgnoreCase)
                || semIdJson.Contains("zvei/handover", StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    internal static void AddHandoverDocEntry(
        System.Collections.Generic.List<Tuple<string, string, Microsoft.FSharp.Core.FSharpOption<string>>> results,
        System.Collections.Generic.HashSet<string> seen,
        JsonObject docObj)
    {
        // The idShort is trimmed, so "  Doc1 " and "Doc1" count as the same entry in seen.
        var id = jStr(docObj, "idShort").Trim();
        var isSmc = string.Equals(jStr(docObj, "modelType"), "SubmodelElementCollection");
        // An entry is recorded only for a SubmodelElementCollection that has a non-empty id, no
        // DS2 compiler owner qualifier, and a name other than UserAnnotations. seen.Add comes
        // last, so an element rejected by the earlier tests does not reserve its name, and a later
        // duplicate id is dropped.
        if (isSmc && id.Length > 0 && !hasDs2CompilerOwnerQualifier(docObj)
            && !id.Equals("UserAnnotations", StringComparison.OrdinalIgnoreCase) && seen.Add(id))
        {
            // The hash covers the whole collection as compact JSON, untrimmed idShort included.
            // Any change to its content gives a different normSha.
            var normalizedBytes = utf8NoBom.GetBytes(docObj.ToJsonString(compactJsonOpts));
            // Produces "sha256:" followed by 64 lowercase hex digits. The same format is used for
            // every source hash below, so the ordinal string comparisons line up.
            var normSha = "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(normalizedBytes)).ToLowerInvariant();
            var explicitSha = tryReadExplicitSourceShaBinding(docObj);
            results.Add(new Tuple<string, string, Microsoft.FSharp.Core.FSharpOption<string>>(id, normSha, explicitSha));
        }
    }

    /// <summary>parse→analyze→re-emit normalized source SHA.</summary>
    internal static string computeNormalizedSourceSha(string rawText)
    {
        // A blank source returns "", and computeHandoverForeignStaleAdvisories treats that as "no
        // advisories".
        if (string.IsNullOrWhiteSpace(rawText))
            return "";
        // Strips one leading BOM and turns CRLF into LF. So "a\r\nb" and "a\nb" hash the same.
        var bomStripped = rawText.StartsWith("\uFEFF", StringComparison.Ordinal) ? rawText[1..] : rawText;
        var text = bomStripped.Replace("\r\n", "\n");
        try
        {
            var (doc, diags) = Melronor.Core.CoreEngine.parseAndAnalyzeDs2(text);
            // error-level 진단이 있으면 정규화 없이 소스 바이트 그대로 SHA
            if (Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Core.Diagnostic>(ErrorDiagnosticFilter.SharedInstance, diags))
            {
                // Trailing newlines are trimmed before hashing, so "x\n\n" and "x" give the same
                // raw hash.
                var rawBytes = utf8NoBom.GetBytes(text.TrimEnd('\n'));
                return "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(rawBytes)).ToLowerInvariant();
            }
            // When the source is valid, the hash is taken over the re-emitted DS2 text. Source
            // texts that re-emit identically therefore share one hash.
            var normalized = Melronor.Core.CoreEngine.sdfToDs2Text(doc).Replace("\r\n", "\n").TrimEnd('\n');
            var normBytes = utf8NoBom.GetBytes(normalized);
            return "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(normBytes)).ToLowerInvariant();
        }
        catch (Exception)
        {
            // Any exception from parsing or re-emitting falls back to the same raw-text hash as
            // the error-diagnostic path.
            var rawBytes = utf8NoBom.GetBytes(text.TrimEnd('\n'));
            return "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(rawBytes)).ToLowerInvariant();
        }
    }

    /// <summary>진단 없으면 lowering→mutex preflight</summary>
    [Microsoft.FSharp.Core.CompilationArgumentCounts(new[]{1,1})]
    internal static Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.CommissioningAdvisory> computeIrMutexAdvisories(string rawSource, int scanPeriodMs)
    {
        // Returns an empty list for blank input, for any error diagnostic, or for any exception
        // during parsing or lowering.
        if (string.IsNullOrWhiteSpace(rawSource))
            return Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.CommissioningAdvisory>.Empty;
        try
        {
            var bomStripped = rawSource.StartsWith("\uFEFF", StringComparison.Ordinal) ? rawSource[1..] : rawSource;
            var text = bomStripped.Replace("\r\n", "\n");
            var (doc, diags) = Melronor.Core.CoreEngine.parseAndAnalyzeDs2(text);
            if (Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Core.Diagnostic>(ErrorDiagnosticFilter.SharedInstance, diags))
                return Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.CommissioningAdvisory>.Empty;
            // The scan period is clamped to at least 1, so 0 or -5 is lowered as 1.
            var ir = Melronor.Ir.IrLowering.lowerSdfToIr(doc, Math.Max(1, scanPeriodMs));
            return Melronor.Ir.CommissioningPreflight.findMissingComplementaryMutexes(ir);
        }
        catch (Exception) { return Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.CommissioningAdvisory>.Empty; }
    }

    /// <summary>
    /// Takes one of two paths per document. If a document has an explicit source-hash binding, only
    /// that binding is checked. Otherwise the document counts only if this shell registered it
    /// earlier. Both paths emit the same advisory code.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.CommissioningAdvisory> BuildForeignStaleAdvisories(
        string shellId,
        string currentNormSha,
        string currentRawSha,
        Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, Microsoft.FSharp.Core.FSharpOption<string>>> foreignDocs,
        Microsoft.FSharp.Core.Unit unitVar)
    {
        // A shell with no registered entry gets an empty map, so only documents with explicit
        // bindings can raise advisories.
        var staleMap = staleForeignDocsByShell.TryGetValue(shellId, out var registered)
            ? registered
            : Microsoft.FSharp.Collections.MapModule.Empty<string, Tuple<string, string, string>>();
        var advisories = new System.Collections.Generic.List<Melronor.Ir.CommissioningAdvisory>();
        foreach (var (docId, normSha, explicitShaOpt) in foreignDocs)
        {
            if (explicitShaOpt is not null)
            {
                var explicitSha = explicitShaOpt.Value;
                // Flags the document when its bound hash matches neither the current normalized
                // hash nor the current raw hash. For example, bound aa, normalized bb and raw cc
                // gives an advisory from aa to bb, while bound cc gives none.
                if (!string.Equals(explicitSha, currentNormSha) && !string.Equals(explicitSha, currentRawSha))
                {
                    advisories.Add(new Melronor.Ir.CommissioningAdvisory(
                        "PREFLIGHT-W003_HANDOVER_FOREIGN_DOC_STALE",
                        "advisory",
                        "handover-documentation",
                        docId,
                        "HandoverDocumentation",
                        null, null, null, null,
                        Microsoft.FSharp.Core.FSharpOption<string>.Some(explicitSha),
                        Microsoft.FSharp.Core.FSharpOption<string>.Some(currentNormSha),
                        $"외부 인수 문서 '{docId}'(IDTA 02004 HandoverDocumentation)는 무손실 보존되었으나, 참조 sourceHash({explicitSha})가 현재 제어 원문({currentNormSha})과 다릅니다. 승인·출하 전 해당 도면/성적서 개정을 확인하세요."));
                }
                // Documents with explicit bindings never fall through to the registered-map check,
                // whether or not they raised an advisory.
                continue;
            }

            var prevOpt = Microsoft.FSharp.Collections.MapModule.TryFind(docId, staleMap);
            if (prevOpt is null)
                continue;
            var prevNormSha = prevOpt.Value.Item1;
            var prevSourceSha = prevOpt.Value.Item2;
            // Flags the document when it is unchanged since registration (same document hash) but
            // the source it was registered against differs from the current one. Registered (d1,
            // s1) with current doc d1 and source s2 raises an advisory; a changed document hash
            // does not.
            if (string.Equals(prevNormSha, normSha) && !string.Equals(prevSourceSha, currentNormSha))
            {
                advisories.Add(new Melronor.Ir.CommissioningAdvisory(
                    "PREFLIGHT-W003_HANDOVER_FOREIGN_DOC_STALE",
                    "advisory",
                    "handover-documentation",
                    docId,
                    "HandoverDocumentation",
                    null, null, null, null,
                    Microsoft.FSharp.Core.FSharpOption<string>.Some(prevSourceSha),
                    Microsoft.FSharp.Core.FSharpOption<string>.Some(currentNormSha),
                    $"제어 로직 원문이 개정({prevSourceSha} -> {currentNormSha})된 이후 외부 인수 문서 '{docId}'(IDTA 02004 HandoverDocumentation)가 갱신되지 않았습니다(원본 보존됨). 도면·검사성적서 최신본 여부를 점검하세요."));
            }
        }
        return Microsoft.FSharp.Collections.SeqModule.ToList<Melronor.Ir.CommissioningAdvisory>(advisories);
    }

    [Microsoft.FSharp.Core.CompilationArgumentCounts(new[]{1,1,1,1})]
    internal static Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.CommissioningAdvisory> computeHandoverForeignStaleAdvisories(
        string shellId,
        string currentNormSha,
        string currentRawSha,
        System.Collections.Generic.IEnumerable<JsonObject> submodels)
    {
        // A blank normalized hash, which computeNormalizedSourceSha returns for blank input,
        // disables the check entirely.
        if (string.IsNullOrWhiteSpace(currentNormSha))
            return Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.CommissioningAdvisory>.Empty;
        var foreignDocs = extractForeignHandoverDocEntries(submodels);
        if (foreignDocs.IsEmpty)
            return Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.CommissioningAdvisory>.Empty;
        return BuildForeignStaleAdvisories(shellId, currentNormSha, currentRawSha, foreignDocs, null);
    }

    /// <summary>
    /// Returns the first string the extractor picks from the array, or None when none matches.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string> PickFirstStringValue(JsonArray arr) => Microsoft.FSharp.Collections.SeqModule.TryPick<JsonNode, string>(
        ShaPropertyValueExtractor.Instance,
        Microsoft.FSharp.Collections.SeqModule.Cast<JsonNode>(arr));

    /// <summary>
    /// Returns None (null) when qualifiers is missing or is not an array. Otherwise it returns the
    /// first qualifier value the selector accepts.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string> TryReadQualifierValue(JsonObject eo)
    {
        if (eo.ContainsKey("qualifiers"))
        {
            var qArr = eo["qualifiers"];
            if (qArr is JsonArray qArrTyped)
            {
                return Microsoft.FSharp.Collections.SeqModule.TryPick<JsonNode, string>(
                    QualifierValueSelector2.Instance,
                    Microsoft.FSharp.Collections.SeqModule.Cast<JsonNode>(qArrTyped));
            }
        }
        return null;
    }

    /// <summary>
    /// Returns an empty map for a missing submodel. Otherwise it walks the element tree starting
    /// from an empty prefix, collects results into an ordinal dictionary, and copies that
    /// dictionary into an immutable F# map.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpMap<string, string> extractDigitalFileShas(
        Microsoft.FSharp.Core.FSharpOption<JsonObject> docsSmOpt)
    {
        if (docsSmOpt is null) return Microsoft.FSharp.Collections.MapModule.Empty<string, string>();
        var docsSm = docsSmOpt.Value;
        var dict = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.Ordinal);
        if (docsSm.ContainsKey("submodelElements") && docsSm["submodelElements"] is JsonArray docChildren)
        {
            CollectDigitalFileShas(dict, "", null, docChildren);
        }
        return Microsoft.FSharp.Collections.MapModule.OfSeq<string, string>(
            Microsoft.FSharp.Collections.SeqModule.Map<System.Collections.Generic.KeyValuePair<string, string>, Tuple<string, string>>(
                Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.KeyValuePair<string, string>, Tuple<string, string>>.FromConverter(
                    kv => new Tuple<string, string>(kv.Key, kv.Value)),
                dict));
    }

    /// <summary>
    /// Read-only view of the shared default client. The settable ActiveHttpClient below reads a
    /// separate field of the same state.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static System.Net.Http.HttpClient sharedHttpClient => AasRepositoryHelpers.RepoSharedState.DefaultHttpClient;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static System.Net.Http.SocketsHttpHandler DefaultSocketsHandler => AasRepositoryHelpers.RepoSharedState.SharedSocketHandler;
    /// <summary>
    /// Getter and setter both go straight to the shared state, so an assignment here replaces the
    /// handler for every reader of RepoSharedState.SocketHandler.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static System.Net.Http.SocketsHttpHandler ActiveSocketsHandler
    {
      get => AasRepositoryHelpers.RepoSharedState.SocketHandler;
      set => AasRepositoryHelpers.RepoSharedState.SocketHandler = value;
    }
    /// <summary>
    /// Writes to SharedHttpClient, not DefaultHttpClient, so replacing the active client leaves
    /// sharedHttpClient unchanged.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static System.Net.Http.HttpClient ActiveHttpClient
    {
      get => AasRepositoryHelpers.RepoSharedState.SharedHttpClient;
      set => AasRepositoryHelpers.RepoSharedState.SharedHttpClient = value;
    }

}
