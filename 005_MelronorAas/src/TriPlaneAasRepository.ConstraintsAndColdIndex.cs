/*
 * Checks submodel and shell JSON payloads against repository rules, normalises SHA-256 digests,
 * writes the cold-store package index, and turns a full or short shell identifier into a stored
 * shell key. Each validator runs its guards in a fixed order and returns the first failure as a
 * (status, code, message) tuple, or Ok with no value. The cold index is built from packageOrder
 * and packageSummaries, then written through a temporary file. Shell resolution tries an exact key
 * first, then a system-URN prefix match over the latest shells and then over all shells, and
 * finally a short-segment lookup.
 */
using AasRepositoryHelpers;
using Melronor.Codegen;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace Melronor.Aas
{
    public partial class TriPlaneAasRepository
    {
        /// <summary>
        /// Guards run in order: extensions, kind, semanticId, qualifiers, then each submodel
        /// element. The method returns at the first error, so later guards never see a payload that
        /// failed an earlier one.
        /// </summary>
        internal FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>> validateSubmodelJsonConstraints(JsonObject smObj)
        {
            // A missing or JSON-null extensions member counts as Ok. Any error from
            // validateExtensionsNode is passed through unchanged, in the same way as the other
            // guards below.
            var extensionsGuard = (smObj.ContainsKey("extensions") && smObj["extensions"] != null)
                ? validateExtensionsNode(smObj["extensions"], "Submodel")
                : FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewOk(null);
            if (extensionsGuard.IsError) return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(extensionsGuard.ErrorValue);

            var kindGuard = FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewOk(null);
            if (smObj.ContainsKey("kind") && smObj["kind"] != null)
            {
                string kindRaw = smObj["kind"].GetValue<string>().Trim();
                // The value is trimmed before the membership test, so " Template " is accepted.
                // The error message quotes the trimmed value.
                if (!validModellingKinds.Contains(kindRaw))
                    kindGuard = FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(
                        new Tuple<int, string, string>(400, "AAS-E400_INVALID_MODELLING_KIND", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("Submodel.kind '%s' is not a valid ModellingKind ('Instance' | 'Template').")).Invoke(kindRaw))
                    );
            }
            if (kindGuard.IsError) return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(kindGuard.ErrorValue);

            // The normalised signature is not used here. Only a failed normalisation matters, and
            // it rejects the submodel.
            var semanticIdGuard = (smObj.ContainsKey("semanticId") && smObj["semanticId"] != null)
                ? normalizeReferenceSignature(smObj["semanticId"])
                : FSharpResult<FSharpOption<string>, Tuple<int, string, string>>.NewOk(null);
            if (semanticIdGuard.IsError) return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(semanticIdGuard.ErrorValue);

            // An absent kind defaults to "Instance". A kind that is present has already passed the
            // check above, so the qualifier validator always receives a kind that is in
            // validModellingKinds.
            var kindLocal = smObj.ContainsKey("kind") && smObj["kind"] != null
                ? smObj["kind"].GetValue<string>().Trim()
                : "Instance";
            var qualifiersGuard = (smObj.ContainsKey("qualifiers") && smObj["qualifiers"] != null)
                ? validateQualifiersNode(smObj["qualifiers"], "Submodel", FSharpOption<string>.Some(kindLocal))
                : FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewOk(null);
            if (qualifiersGuard.IsError) return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(qualifiersGuard.ErrorValue);

            // A submodel with no elements, or with JSON-null elements, is valid once the earlier
            // guards have passed.
            if (!smObj.ContainsKey("submodelElements") || smObj["submodelElements"] == null)
                return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewOk(null);

            if (!(smObj["submodelElements"] is JsonArray))
                return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(
                    new Tuple<int, string, string>(400, "AAS-E400_INVALID_SUBMODEL_ELEMENTS", "Submodel.submodelElements must be a JSON array."));

            var elements = smObj["submodelElements"].AsArray();
            FSharpOption<Tuple<int, string, string>> firstError = null;
            // Each element is validated with a path label built from its index, such as
            // "submodelElements[2]" for the third element. That label reaches
            // validateSubmodelElementNode, which can use it to locate a fault.
            for (int i = 0; i <= elements.Count - 1; i++)
            {
                // After the first error is recorded, the loop stops, so the remaining elements are
                // not validated.
                if (firstError != null) break;
                int idx = i;
                var validated = validateSubmodelElementNode(
                    elements[idx],
                    false,
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("submodelElements[%d]")).Invoke(idx)
                );
                if (validated.IsError)
                {
                    var err = validated.ErrorValue;
                    firstError = FSharpOption<Tuple<int, string, string>>.Some(err);
                }
            }
            if (firstError != null)
            {
                var err = firstError;
                return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(err.Value);
            }

            return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewOk(null);
        }

        /// <summary>
        /// Only extensions and assetInformation.assetKind are checked. Every other shell member
        /// passes untouched.
        /// </summary>
        internal FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>> validateShellJsonConstraints(JsonObject shellObj)
        {
            var extGuard = (shellObj.ContainsKey("extensions") && shellObj["extensions"] != null)
                ? validateExtensionsNode(shellObj["extensions"], "AssetAdministrationShell")
                : FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewOk(null);
            if (extGuard.IsError) return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(extGuard.ErrorValue);

            if (shellObj.ContainsKey("assetInformation") && shellObj["assetInformation"] != null)
            {
                // When assetInformation is present and not JSON-null, it must be an object.
                // Otherwise the request is rejected before assetKind is read.
                if (!(shellObj["assetInformation"] is JsonObject))
                    return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(
                        new Tuple<int, string, string>(400, "AAS-E400_INVALID_ASSET_INFO", "assetInformation must be a JSON object."));

                var assetInfo = shellObj["assetInformation"].AsObject();
                if (assetInfo.ContainsKey("assetKind") && assetInfo["assetKind"] != null)
                {
                    string assetKindRaw = assetInfo["assetKind"].GetValue<string>().Trim();
                    // As with the submodel kind, the trimmed value is tested, and the error
                    // message quotes that trimmed value.
                    if (!validAssetKinds.Contains(assetKindRaw))
                        return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewError(
                            new Tuple<int, string, string>(400, "AAS-E400_INVALID_ASSET_KIND", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("assetInformation.assetKind '%s' is not a valid AssetKind ('Instance' | 'NotApplicable' | 'Type').")).Invoke(assetKindRaw))
                        );
                }
            }

            return FSharpResult<Microsoft.FSharp.Core.Unit, Tuple<int, string, string>>.NewOk(null);
        }

        /// <summary>
        /// Returns true only when s has exactly 64 characters and HexDigitTest accepts each one. A
        /// null string returns false.
        /// </summary>
        internal bool isValidShaHex(string s) =>
            s != null && s.Length == 64 && SeqModule.ForAll<char>(AasFunctions.HexDigitTest.Default, s);

        /// <summary>
        /// Turns a digest with or without a prefix into a bare lowercase 64-character hex string.
        /// Blank input and anything that fails isValidShaHex give None.
        /// </summary>
        internal FSharpOption<string> normalizeShaHex(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return null;
            var text = raw.Trim().ToLowerInvariant();
            // The prefix is checked after lowercasing, so "SHA256:AB…" and "sha256:ab…" both
            // become the same bare "ab…" body.
            var body = text.StartsWith("sha256:", StringComparison.Ordinal)
                ? text.Substring("sha256:".Length)
                : text;
            if (isValidShaHex(body)) return FSharpOption<string>.Some(body);
            return null;
        }

        /// <summary>
        /// Does nothing when no cold-store directory is configured. Any exception from
        /// writePart2StateUnsafe is swallowed, so a failed write never reaches the caller.
        /// </summary>
        internal void persistPart2IfConfiguredUnsafe()
        {
            if (coldStoreDirOpt == null) return;
            var dir = coldStoreDirOpt.Value;
            try { writePart2StateUnsafe(dir); } catch (Exception) { }
        }

        /// <summary>
        /// Writes index.json, which lists one entry for each known package summary in packageOrder,
        /// together with the latest package digest.
        /// </summary>
        internal void writeColdIndexUnsafe(string dir)
        {
            var packagesArr = new JsonObject();
            packagesArr["schema"] = JsonValue.Create("melronor-aas-cold-index/1.0");
            // The latest digest is written with a "sha256:" prefix. It is written as JSON null
            // when no latest package is set.
            packagesArr["latestAasxSha256"] = latestPackageShaOpt == null
                ? null
                : JsonValue.Create("sha256:" + latestPackageShaOpt.Value);

            var packagesList = new JsonArray();
            // Entries follow packageOrder. A key in packageOrder that has no summary in
            // packageSummaries is skipped and leaves no placeholder.
            foreach (var shaKey in packageOrder)
            {
                AasxPackageSummary summary = null;
                if (packageSummaries.TryGetValue(shaKey, out summary))
                {
                    var pkgObj = new JsonObject();
                    pkgObj["aasxSha256"] = JsonValue.Create(summary.packageSha256);
                    pkgObj["bytes"] = JsonValue.Create(summary.byteCount);
                    pkgObj["projectName"] = JsonValue.Create(summary.projectTitle);
                    pkgObj["projectUid"] = JsonValue.Create(summary.projectGuid);
                    pkgObj["shellId"] = JsonValue.Create(summary.shellIdentifier);
                    pkgObj["sourceSha256"] = JsonValue.Create(summary.sourceDigest);
                    pkgObj["twinBindingSha256"] = JsonValue.Create(summary.twinDigest);
                    pkgObj["sealDigest"] = JsonValue.Create(summary.sealHash);
                    pkgObj["targetProfile"] = JsonValue.Create(summary.targetProfileName);
                    pkgObj["entryCount"] = JsonValue.Create(summary.entryTotal);
                    packagesList.Add(pkgObj);
                }
            }

            packagesArr["packages"] = packagesList;
            // Line endings are changed from CRLF to LF and a final newline is added, so the file's
            // bytes do not depend on the platform's newline.
            var json = packagesArr.ToJsonString(jsonOpts).Replace("\r\n", "\n") + "\n";

            Directory.CreateDirectory(dir);
            // The JSON goes to a uniquely named temporary file in the same directory, which is
            // then moved over index.json with overwrite enabled. This way index.json is replaced
            // by a fully written file rather than written in place.
            var tmp = Path.Combine(dir, $"index.{Guid.NewGuid().ToString("N")}.tmp");
            var target = Path.Combine(dir, "index.json");
            File.WriteAllText(tmp, json, utf8NoBom);
            File.Move(tmp, target, true);
        }

        internal FSharpOption<string> resolveShellKeyUnsafe(string shellIdOrShort)
        {
            // Blank input resolves to None. An exact key in shells is returned as given.
            if (string.IsNullOrWhiteSpace(shellIdOrShort)) return null;
            if (shells.ContainsKey(shellIdOrShort)) return FSharpOption<string>.Some(shellIdOrShort);

            // TailOrNull is non-null only for a non-empty list. With latest ids present, those ids
            // are mapped to documents through ShellLookup2; with none, every shell in the map is
            // used.
            var latestDocs = latestShellIds.TailOrNull != null
                ? ListModule.Choose<string, AasShellDoc>(new AasFunctions.ShellLookup2(this), latestShellIds)
                : ListModule.Map<Tuple<string, AasShellDoc>, AasShellDoc>(AasFunctions.PairShellSelector.Default, MapModule.ToList<string, AasShellDoc>(shells));

            if (shellIdOrShort.StartsWith("urn:melronor:aas:shell:system:", StringComparison.Ordinal))
            {
                // Example: "urn:melronor:aas:shell:system:Pump1:v2" gives the suffix "Pump1:v2"
                // and sep 5. suffixAlt is then makeUrnSegment("System", "Pump1") + ":v2", and a
                // suffix with no colon is passed to makeUrnSegment whole.
                var suffix = shellIdOrShort.Substring("urn:melronor:aas:shell:system:".Length);
                int sep = suffix.IndexOf(':');
                var suffixAlt = sep > 0
                    ? AasType2Model.makeUrnSegment("System", suffix.Substring(0, sep)) + suffix.Substring(sep)
                    : AasType2Model.makeUrnSegment("System", suffix);
                // Both candidates end in ':', so they can only match ids that continue past the
                // given identifier. Distinct removes the second candidate when suffixAlt equals
                // the original suffix.
                var candidateIds = ListModule.Distinct<string>(FSharpList<string>.Cons(
                    shellIdOrShort + ":",
                    FSharpList<string>.Cons(
                        "urn:melronor:aas:shell:system:" + suffixAlt + ":",
                        FSharpList<string>.Empty)));
                // The latest documents are searched first. Only when none matches are all shells
                // scanned with AnyPrefixMatchesAlt. A miss in both falls through to the
                // short-segment lookup.
                var latestSystemDoc = ListModule.TryFind<AasShellDoc>(new AasFunctions.AnyPrefixMatches(candidateIds), latestDocs);
                if (latestSystemDoc == null)
                {
                    var bySystemPrefix = SeqModule.TryFind<AasShellDoc>(
                        new AasFunctions.AnyPrefixMatchesAlt(candidateIds),
                        SeqModule.Map<Tuple<string, AasShellDoc>, AasShellDoc>(AasFunctions.ShellSelector.Default, MapModule.ToSeq<string, AasShellDoc>(shells)));
                    if (bySystemPrefix != null) return FSharpOption<string>.Some(bySystemPrefix.Value.idValue);
                }
                else { return FSharpOption<string>.Some(latestSystemDoc.Value.idValue); }
            }

            // Last resort: ShellIdFinder receives both the raw input and its System URN segment.
            // The first shell it picks, in the map's key order, is returned, or None if it picks
            // none.
            var shortSegment = AasType2Model.makeUrnSegment("System", shellIdOrShort);
            return SeqModule.TryPick<Tuple<string, AasShellDoc>, string>(new AasFunctions.ShellIdFinder(shellIdOrShort, shortSegment), MapModule.ToSeq<string, AasShellDoc>(shells));
        }
    }
}
