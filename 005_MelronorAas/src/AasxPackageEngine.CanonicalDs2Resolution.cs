/*
 * Opens a Studio AASX package and settles which DS2 model text it carries. openStudioAasxPackage
 * reads the bounded zip entries, extracts the foreign envelope, and parses and checks the primary
 * environment JSON. It then hands off to BuildStudioPackageInfo, which counts foreign files,
 * shells and submodels and reads the DS2, binding and UI session texts. The DS2 text comes from
 * resolveAuthoritativeDs2FromPackage. When an environment exists, ReconcileDs2WithEnvironment
 * checks the DS2 hash against it and may swap in text rebuilt from the environment through
 * ResolveCanonicalDs2. The remaining helpers classify nameplate submodels and pull a system id out
 * of a submodel id.
 */
namespace Melronor.Aas;

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class AasxPackageEngine
{
    /// <summary>
    /// Chooses between the packaged DS2 text and a candidate rebuilt from the environment, and
    /// always returns Some. The candidate wins only if three things hold: it parses with no
    /// diagnostic matching ErrorDiagnosticFilter3, it lowers without throwing, and it does not lose
    /// content. For example, raw text with 3 links and a candidate with 0 links keeps the raw text.
    /// Raw with 0 links and a candidate with 0 links moves on to the element check.
    /// </summary>
    internal static FSharpOption<string> ResolveCanonicalDs2(
        string rawDs2,
        string actualFromScd,
        Unit unitVar)
    {
        try
        {
            _ = unitVar;
            var (scdDoc, diagsSd) = CoreEngine.parseAndAnalyzeDs2(actualFromScd);
            if (ListModule.Exists(ErrorDiagnosticFilter3.Instance, diagsSd))
            {
                return FSharpOption<string>.Some(rawDs2);
            }

            // The lowered result is discarded; the call acts as a check, since any exception here
            // reaches the outer catch and returns the raw text.
            Ir.IrLowering.lowerSdfToIr(scdDoc, 10);

            // A raw text that throws, or reports a diagnostic matching the filter, counts as 0
            // links, so it can never block the candidate through the link check.
            int linksFromRaw;
            try
            {
                var (sd2Reparsed, diags) = CoreEngine.parseAndAnalyzeDs2(rawDs2);
                if (ListModule.Exists(ErrorDiagnosticFilter4.Instance, diags))
                {
                    linksFromRaw = 0;
                }
                else
                {
                    linksFromRaw = CountLinks(sd2Reparsed);
                }
            }
            catch (Exception ex)
            {
                _ = ex;
                linksFromRaw = 0;
            }

            // Same rule as for links: a raw text that fails here counts as 0 elements and cannot
            // block the candidate.
            int elementsFromRaw;
            try
            {
                var (sd2Rt, diags) = CoreEngine.parseAndAnalyzeDs2(rawDs2);
                if (ListModule.Exists(ErrorDiagnosticFilter5.Instance, diags))
                {
                    elementsFromRaw = 0;
                }
                else
                {
                    elementsFromRaw = CountElements(sd2Rt);
                }
            }
            catch (Exception ex)
            {
                _ = ex;
                elementsFromRaw = 0;
            }

            var linksFromScd = CountLinks(scdDoc);
            var elementsFromScd = CountElements(scdDoc);

            // Only a drop to zero triggers the fallback; a candidate with fewer but nonzero links
            // or elements is still accepted.
            if ((linksFromRaw > 0 && linksFromScd == 0)
                || (elementsFromRaw > 0 && elementsFromScd == 0))
            {
                return FSharpOption<string>.Some(rawDs2);
            }

            return FSharpOption<string>.Some(actualFromScd);
        }
        catch (Exception exOuter)
        {
            _ = exOuter;
            return FSharpOption<string>.Some(rawDs2);
        }
    }

    /// <summary>
    /// Requires primaryEnvJsonOpt to be Some, since .Value is read directly;
    /// resolveAuthoritativeDs2FromPackage checks this before calling.
    /// </summary>
    internal static FSharpOption<string> ReconcileDs2WithEnvironment(
        FSharpOption<JsonObject> primaryEnvJsonOpt,
        byte[] ds2Bytes,
        string rawDs2,
        Unit unitVar)
    {
        _ = unitVar;
        var primaryEnv = primaryEnvJsonOpt.Value;
        FSharpOption<string>? sha256HexOpt = null;
        object? nodeSha = primaryEnv.ContainsKey("submodels")
                          && primaryEnv["submodels"] is not null
            ? primaryEnv["submodels"]
            : null;
        // A missing, null or non-array submodels node leaves the option null (None), which skips
        // the hash check entirely.
        if (nodeSha is not null
            && nodeSha is JsonArray smArr0)
        {
            // Takes the first submodel, in array order, for which SourceSha256Extractor yields a
            // value.
            sha256HexOpt =
                SeqModule.TryPick(
                    SourceSha256Extractor.Instance,
                    smArr0);
        }

        if (sha256HexOpt is not null
            && OptionModule.IsSome(sha256HexOpt)
            && !string.IsNullOrWhiteSpace(sha256HexOpt.Value))
        {
            // Hashes the packaged bytes rather than the decoded text. Both digests pass through
            // stripShaPrefix before a case-insensitive compare, so differences in hex letter case
            // do not count. Any mismatch returns the raw text without attempting a rebuild.
            var actualHex =
                "sha256:"
                + Convert.ToHexString(SHA256.HashData(ds2Bytes)).ToLowerInvariant();
            if (!AasType2Model.stripShaPrefix(actualHex).Equals(
                    AasType2Model.stripShaPrefix(sha256HexOpt.Value!),
                    StringComparison.OrdinalIgnoreCase))
            {
                return FSharpOption<string>.Some(rawDs2);
            }
        }

        var parentDoc = tryExtractParsedProjectNameOpt(rawDs2);
        FSharpResult<string, Tuple<string, string>>
            rebuilt =
                reconstructDs2FromSequenceControlDataJsonWithProjectName(parentDoc, primaryEnv);
        // F# None is null, so a non-null guardOnly below means an expected reconstruction exists.
        var guardOnly = tryComputeExpectedScdReconstructionForDs2(rawDs2);

        // The rebuilt text is tried only when reconstruction succeeded, a guard value exists and
        // the two differ ordinally. When they are equal, the raw text is returned unchanged. Even
        // when they differ, ResolveCanonicalDs2 may still keep the raw text.
        if (rebuilt.Tag == FSharpResult<string, Tuple<string, string>>.Tags.Ok
            && guardOnly is not null
            && !string.Equals(rebuilt.ResultValue, guardOnly.Value, StringComparison.Ordinal))
        {
            var repaired = rebuilt.ResultValue;
            return ResolveCanonicalDs2(rawDs2, repaired, null);
        }

        return FSharpOption<string>.Some(rawDs2);
    }

    [Microsoft.FSharp.Core.CompilationArgumentCounts([ 1, 1 ])]
    internal static FSharpOption<string> resolveAuthoritativeDs2FromPackage(
        FSharpMap<string, byte[]> files,
        FSharpOption<JsonObject> primaryEnvJsonOpt)
    {
        // The fixed canonical path takes priority. Only when it is absent are the entries scanned,
        // in the map's sorted key order, and the first one SupplementaryDs2Selector picks is used.
        var fromCanonical =
            MapModule.TryFind("aasx/files/00_source/model.ds2", files);
        FSharpOption<byte[]>
            resolved =
                OptionModule.IsSome(fromCanonical)
                    ? fromCanonical
                    : SeqModule.TryPick(
                        SupplementaryDs2Selector.Instance,
                        MapModule.ToSeq(files));

        if (!OptionModule.IsSome(resolved))
        {
            // With no DS2 entry in the package, the answer comes from ResolveDs2SourceOrNull using
            // the environment alone.
            return ResolveDs2SourceOrNull(primaryEnvJsonOpt, null);
        }

        var ds2Bytes = resolved.Value;
        var rawDs2 = utf8NoBom.GetString(ds2Bytes);
        // Without a primary environment there is nothing to check against, so the decoded text is
        // returned as is.
        if (!OptionModule.IsSome(primaryEnvJsonOpt))
        {
            return FSharpOption<string>.Some(rawDs2);
        }

        return ReconcileDs2WithEnvironment(
            primaryEnvJsonOpt,
            ds2Bytes,
            rawDs2,
            null);
    }

    /// <summary>
    /// Builds the studio result: the foreign file, shell and submodel counts, whether a DS2 text
    /// was resolved, the DS2 text itself, and the binding and UI session JSON texts.
    /// </summary>
    internal static FSharpResult<bnn<int, int, int, bool, string, string, string>, Tuple<string, string>>
        BuildStudioPackageInfo(
            FSharpMap<string, byte[]> files,
            bno<
                FSharpMap<string, string>,
                FSharpMap<string, JsonArray>,
                FSharpMap<string, JsonObject>,
                FSharpMap<string, JsonArray>,
                FSharpMap<string, string>,
                FSharpMap<string, JsonArray>,
                FSharpList<Tuple<string, string, string>>,
                Dictionary<string, JsonObject>,
                FSharpList<string>,
                Dictionary<string, XElement>,
                FSharpList<Tuple<string, byte[]>>,
                Dictionary<string, JsonObject>,
                FSharpList<string>,
                Dictionary<string, XElement>,
                Dictionary<string, JsonObject>,
                FSharpList<string>,
                FSharpMap<string, FSharpList<string>>,
                Dictionary<string, XElement>,
                bool,
                FSharpList<string>
            > env,
            FSharpOption<JsonObject> primaryEnvOpt,
            Unit unitVar)
    {
        _ = unitVar;
        int foreignFilesCountX = env.ForeignFiles.Length;
        int foreignShellsCount = env.ForeignShellOrder.Length;
        int foreignSubmodelsCount = env.ForeignSubmodelOrder.Length;

        var ds2BytesOpt =
            resolveAuthoritativeDs2FromPackage(files, primaryEnvOpt);

        // Fails only when both sources are missing. A package with a valid environment but no DS2
        // still succeeds, with empty text and the flag false.
        if (!OptionModule.IsSome(ds2BytesOpt) && !env.HasValidEnvironment)
        {
            return FSharpResult<bnn<int, int, int, bool, string, string, string>, Tuple<string, string>>.NewError(
                Tuple.Create(
                    "AAS-E422_INVALID_AASX_PACKAGE",
                    "유효한 IDTA v3.0 AASX 패키지(Environment 또는 model.ds2)가 아닙니다."));
        }

        var text = Operators.DefaultArg(ds2BytesOpt, "");
        // TryFind yields null for None, so the property pattern matches only when the entry
        // exists; absent files become empty strings.
        var bindingText =
            MapModule.TryFind("aasx/files/00_source/twin.binding.json", files) is { } bindingRaw
                ? utf8NoBom.GetString(bindingRaw.Value)
                : "";
        var uiText =
            MapModule.TryFind("aasx/files/00_source/ui-session.json", files) is { } uiRaw
                ? utf8NoBom.GetString(uiRaw.Value)
                : "";

        // True whenever resolveAuthoritativeDs2FromPackage returned Some, including text from its
        // ResolveDs2SourceOrNull fallback.
        var hasDs2Authoritative = OptionModule.IsSome(ds2BytesOpt);

        return FSharpResult<bnn<int, int, int, bool, string, string, string>, Tuple<string, string>>.NewOk(
            new bnn<int, int, int, bool, string, string, string>(
                foreignFilesCountX,
                foreignShellsCount,
                foreignSubmodelsCount,
                hasDs2Authoritative,
                text,
                bindingText,
                uiText));
    }

    /// <summary>
    /// Errors from reading the zip or from shell reference verification are returned before any DS2
    /// resolution runs.
    /// </summary>
    public static FSharpResult<bnn<int, int, int, bool, string, string,
            string>, Tuple<string, string>>
        openStudioAasxPackage(byte[] aasxBytes)
    {
        var filesR = readBoundedZipEntries(aasxBytes);
        if (filesR.IsError)
        {
            return FSharpResult<bnn<int, int, int, bool, string, string, string>, Tuple<string, string>>.NewError(
                filesR.ErrorValue);
        }

        var files = filesR.ResultValue;
        var env = extractForeignEnvelope(files);
        var primaryEnv0 = tryParsePrimaryEnvironmentJsonFromFiles(files);
        // Verification runs only when a primary environment parsed, and it starts from an empty
        // map of shell ids. Without an environment, this step counts as success.
        var envJson =
            OptionModule.IsSome(primaryEnv0)
                ? verifyCallTargetShellRefsInJson(
                    MapModule.Empty<string, FSharpSet<string>>(),
                    OptionModule.GetValue(primaryEnv0))
                : FSharpResult<Unit, Tuple<string, string>>.NewOk(null);
        if (envJson.IsError)
        {
            return FSharpResult<bnn<int, int, int, bool, string, string, string>, Tuple<string, string>>.NewError(
                envJson.ErrorValue);
        }

        return BuildStudioPackageInfo(
            files,
            env,
            primaryEnv0,
            null);
    }

    /// <summary>
    /// Decides from the foreign submodel JSON stored under smId; an id missing from
    /// ForeignSubmodelJson always gives false.
    /// </summary>
    internal static bool IsNameplateSubmodel(
        bno<
            FSharpMap<string, string>,
            FSharpMap<string, JsonArray>,
            FSharpMap<string, JsonObject>,
            FSharpMap<string, JsonArray>,
            FSharpMap<string, string>,
            FSharpMap<string, JsonArray>,
            FSharpList<Tuple<string, string, string>>,
            Dictionary<string, JsonObject>,
            FSharpList<string>,
            Dictionary<string, XElement>,
            FSharpList<Tuple<string, byte[]>>,
            Dictionary<string, JsonObject>,
            FSharpList<string>,
            Dictionary<string, XElement>,
            Dictionary<string, JsonObject>,
            FSharpList<string>,
            FSharpMap<string, FSharpList<string>>,
            Dictionary<string, XElement>,
            bool,
            FSharpList<string>
        > env,
        string smId,
        Unit unitVar)
    {
        _ = unitVar;

        if (!env.ForeignSubmodelJson.TryGetValue(smId, out var smNodeJson))
        {
            return false;
        }

        string idShortMod() =>
            smNodeJson["idShort"] is JsonNode id0
                    ? id0.GetValue<string>()
                    : "";

        // Reads semanticId.keys[0].value. Returns an empty string if any step of that path is
        // missing or null, or if keys is empty.
        string semAsKeyValue()
        {
            if (!smNodeJson.ContainsKey("semanticId")
                || smNodeJson["semanticId"] is null)
            {
                return "";
            }

            var semO = smNodeJson["semanticId"]!.AsObject();
            if (!semO.ContainsKey("keys")
                || semO["keys"] is null)
            {
                return "";
            }

            var ky0 = semO["keys"]!.AsArray();
            return ky0.Count <= 0
                   || ky0[0] is null
                   || ky0[0]!["value"] is null
                    ? ""
                    : ky0[0]!["value"]!.GetValue<string>();
        }

        var idShort = idShortMod();
        var semantic = semAsKeyValue();

        // An idShort match decides first. Otherwise the semantic value must contain "/nameplate/"
        // in any letter case, so "/Nameplate/" matches, but "nameplate" without the surrounding
        // slashes does not.
        if (idShort.Equals("Nameplate", StringComparison.OrdinalIgnoreCase)
            || idShort.Equals("DigitalNameplate", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return semantic.IndexOf("/nameplate/", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    internal static bool IsNameplateSubmodelReference(
        bno<
            FSharpMap<string, string>,
            FSharpMap<string, JsonArray>,
            FSharpMap<string, JsonObject>,
            FSharpMap<string, JsonArray>,
            FSharpMap<string, string>,
            FSharpMap<string, JsonArray>,
            FSharpList<Tuple<string, string, string>>,
            Dictionary<string, JsonObject>,
            FSharpList<string>,
            Dictionary<string, XElement>,
            FSharpList<Tuple<string, byte[]>>,
            Dictionary<string, JsonObject>,
            FSharpList<string>,
            Dictionary<string, XElement>,
            Dictionary<string, JsonObject>,
            FSharpList<string>,
            FSharpMap<string, FSharpList<string>>,
            Dictionary<string, XElement>,
            bool,
            FSharpList<string>
        > env,
        string smId)
    {
        // An id with this prefix counts as a nameplate without any lookup, even if the envelope
        // lacks it. This prefix test is case-sensitive.
        if (smId.StartsWith("urn:melronor:aas:nameplate:", StringComparison.Ordinal))
        {
            return true;
        }

        return IsNameplateSubmodel(env, smId, null);
    }

    internal static string ExtractSubmodelSystemId(string rawSmId)
    {
        // Group 1 is the segment after the kind and an optional "system:" part, up to the next
        // colon. For example, "urn:melronor:aas:sm:system:line7:x" gives "line7". The text must
        // continue with a colon after it.
        var am = Regex.Match(
            rawSmId,
            @"^urn:melronor:aas:(?:sm|aid|nameplate):(?:system:)?([^:]+):");
        // Returns "*" when the pattern fails, for example for "urn:melronor:aas:sm:line7" with no
        // colon after the segment. Backtracking can also capture the literal word: in
        // "urn:melronor:aas:sm:system:line7" the optional part is skipped and the result is
        // "system".
        if (am.Success && !string.IsNullOrWhiteSpace(am.Groups[1].Value))
        {
            return am.Groups[1].Value;
        }

        return "*";
    }
}
