/*
 * Checks that an AASX package is sealed and has not been altered, and reports any failure as an F#
 * Result error carrying a code and a message. VerifyPackageManifest parses package_manifest.json
 * and checks its schema and readOnly flag before handing off to elh; it also turns any thrown
 * exception into an error. VerifySealedCompilerOutput rebuilds seal metadata from the DSL source
 * and compares it with sealed_sdf.json and the manifest. It then checks the twin binding digest
 * and the HMI write-tag contract before calling VerifySpecDataIntegrity, which checks the IDTA
 * environment in data.json and data.xml. VerifyDslSourcePackage and VerifyEnvironmentPackage check
 * a package from its DSL source or from its environment JSON. All text is decoded through the
 * shared utf8NoBom encoding, and every digest is written as "sha256:" followed by lowercase hex.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        internal static FSharpResult<VerifiedAasxPackage, Tuple<string, string>> VerifyDslSourcePackage(byte[] aasxBytes, FSharpMap<string, byte[]> files, JsonObject envDoc, JsonArray shellsJsonArr, JsonArray smsJsonArr, List<AasxEntryDigest> verifiedEntries, Unit unitVar)
        {
            // An F# None comes back as null, so the null test below is the "no source" case.
            FSharpOption<string> source = resolveAuthoritativeDs2FromPackage(files, FSharpOption<JsonObject>.Some(envDoc));
            string sourceDs2;
            if (source != null) {
                sourceDs2 = source.Value;
            } else {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "Unable to resolve or reconstruct DSL source from AASX package."));
            }
            // The leading BOM is removed before normalizeLf and parsing, so it never becomes part
            // of the analysed text. That text is passed on to ela.
            string normalizedSource = normalizeLf(sourceDs2.StartsWith("\uFEFF", StringComparison.Ordinal) ? sourceDs2.Substring(1) : sourceDs2);
            var analyzed = CoreEngine.parseAndAnalyzeDs2(normalizedSource);
            SdfDocument sdf = analyzed.Item1;
            FSharpList<Diagnostic> diagnostics = analyzed.Item2;
            // A non-null TailOrNull means the filtered list is not empty. Only the code of the
            // first error diagnostic goes into the message.
            var errorDiags = ListModule.Filter(ErrorDiagnosticPredicate.Instance, diagnostics);
            if (errorDiags.TailOrNull != null) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Resolved DSL source failed static validation (%s).")).Invoke(errorDiags.Head.Code)));
            }
            var cir = IrLowering.lowerSdfToIr(sdf, 10);
            EnrichedSdfMetadata enrichedMeta = CoreEngine.buildEnrichedSdfMetadata(normalizedSource, sdf, 10);
            FSharpOption<string> boundTwinText = null;
            // The twin binding file is optional here. When it is absent, None goes to
            // canonicalizeOrDefault.
            if (files.TryGetValue("aasx/files/00_source/twin.binding.json", out byte[] twinBytes)) {
                boundTwinText = FSharpOption<string>.Some(utf8NoBom.GetString(twinBytes));
            }
            FSharpResult<Tuple<string, string>, Tuple<string, string>> twinRes = TwinBinding.canonicalizeOrDefault(boundTwinText, sdf, cir);
            // In an F# Result, tag 0 is Ok, so any other tag is an error, which is passed back
            // unchanged.
            if (twinRes.Tag != 0) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(twinRes.ErrorValue);
            }
            // Both the raw bound twin text and the canonicalization result are forwarded, together
            // with the parsed model and metadata.
            return ela(aasxBytes, files, envDoc, shellsJsonArr, smsJsonArr, verifiedEntries, normalizedSource, sdf, enrichedMeta, boundTwinText, twinRes, null);
        }
        internal static FSharpResult<VerifiedAasxPackage, Tuple<string, string>> VerifyEnvironmentPackage(byte[] aasxBytes, FSharpMap<string, byte[]> files, FSharpOption<JsonObject> matchValue, Unit unitVar)
        {
            FSharpOption<JsonObject> draftEnvOpt = matchValue;
            // The caller must pass Some. A None is null, and reading .Value on it throws.
            JsonObject envDoc = draftEnvOpt.Value;
            // Call-target shell references are checked first, starting from an empty map, so a
            // reference error is reported before any draft or count error.
            var targetRefs = verifyCallTargetShellRefsInJson(MapModule.Empty<string, FSharpSet<string>>(), envDoc);
            if (targetRefs.Tag != 0) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(targetRefs.ErrorValue);
            }
            // A missing or null shells or submodels property becomes an empty array, so the count
            // check below rejects it instead of throwing.
            JsonArray shellsJsonArr = envDoc.ContainsKey("assetAdministrationShells") && envDoc["assetAdministrationShells"] != null ? envDoc["assetAdministrationShells"].AsArray() : new JsonArray();
            JsonArray smsJsonArr = envDoc.ContainsKey("submodels") && envDoc["submodels"] != null ? envDoc["submodels"].AsArray() : new JsonArray();
            // The draft check runs before the count check, so a draft package gets the draft
            // message even when it also has no shells.
            bool isDraft = SeqModule.Exists<JsonNode>(DraftAuthoringStateTest.SharedDraftAuthoringStateTest, smsJsonArr);
            if (isDraft) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "Draft AASX package does not represent a statically verified compiled model."));
            }
            if (shellsJsonArr.Count < 1 || smsJsonArr.Count < 1) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "IDTA Environment must contain >= 1 shell and >= 1 submodel."));
            }
            return elc(aasxBytes, files, envDoc, shellsJsonArr, smsJsonArr, null);
        }
        internal static FSharpResult<VerifiedAasxPackage, Tuple<string, string>> VerifySpecDataIntegrity(byte[] aasxBytes, FSharpMap<string, byte[]> files, JsonObject mDoc, List<AasxEntryDigest> parsedEntries, string sourceDs2, SdfDocument sdf, EnrichedSdfMetadata meta, string twinSha, string canonTwin, string hmiTagsText, Unit unitVar)
        {
            // data.xml is optional, but data.json is required. The map indexer throws if data.json
            // is absent.
            FSharpOption<byte[]> specFromData = MapModule.TryFind("aasx/data.xml", files);
            byte[] specJsonBytes = files["aasx/data.json"];
            string dataJsonText = utf8NoBom.GetString(specJsonBytes);
            JsonObject envObj = JsonNode.Parse(dataJsonText).AsObject();
            // Only computed when data.xml exists. It is invalid if it lacks either the AAS 3.0
            // namespace text or an "<environment" element, checked as plain substrings.
            bool xmlInvalid = specFromData != null && (!utf8NoBom.GetString(specFromData.Value).Contains("https://admin-shell.io/aas/3/0") || !utf8NoBom.GetString(specFromData.Value).Contains("<environment"));
            bool hasXmlSha = mDoc.ContainsKey("specXmlSha256") && mDoc["specXmlSha256"] != null;
            bool hasJsonSha = mDoc.ContainsKey("specJsonSha256") && mDoc["specJsonSha256"] != null;
            bool aasSpecMismatch;
            if (specFromData != null) {
                byte[] expectedSpecXml = specFromData.Value;
                // When the manifest has a digest, the stored XML bytes are compared against it.
                // The XML digest is checked first. If it matches or is absent, the specJsonSha256
                // digest decides the result when the manifest has one.
                if (hasXmlSha || hasJsonSha) {
                    string expectedXmlSha = hasXmlSha ? mDoc["specXmlSha256"].GetValue<string>() : "";
                    string expectedJsonSha = hasJsonSha ? mDoc["specJsonSha256"].GetValue<string>() : "";
                    if (hasXmlSha && $"sha256:{Convert.ToHexString(SHA256.HashData(expectedSpecXml)).ToLowerInvariant()}" != expectedXmlSha) {
                        aasSpecMismatch = true;
                    } else if (hasJsonSha) {
                        aasSpecMismatch = $"sha256:{Convert.ToHexString(SHA256.HashData(specJsonBytes)).ToLowerInvariant()}" != expectedJsonSha;
                    } else {
                        aasSpecMismatch = false;
                    }
                } else {
                    // With no digests in the manifest, the XML is rebuilt from data.json and must
                    // hash to the same value as the stored data.xml. This means the two must match
                    // byte for byte.
                    byte[] reconstructedSpecXml = environmentJsonObjToIdtaXmlBytes(envObj);
                    aasSpecMismatch = $"sha256:{Convert.ToHexString(SHA256.HashData(expectedSpecXml)).ToLowerInvariant()}" != $"sha256:{Convert.ToHexString(SHA256.HashData(reconstructedSpecXml)).ToLowerInvariant()}";
                }
            } else if (hasXmlSha) {
                // A manifest that declares an XML digest while the package has no data.xml counts
                // as a mismatch.
                aasSpecMismatch = true;
            } else {
                // With no data.xml and no XML digest, only the JSON digest is checked, and only if
                // it is present.
                aasSpecMismatch = hasJsonSha && $"sha256:{Convert.ToHexString(SHA256.HashData(specJsonBytes)).ToLowerInvariant()}" != mDoc["specJsonSha256"].GetValue<string>();
            }
            // The three failures were computed above but are reported in a fixed order: $schema
            // first, then the XML shape, then the digest mismatch.
            if (envObj.ContainsKey("$schema")) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "IDTA v3.0 Environment in aasx/data.json must not contain non-metamodel property '$schema'."));
            }
            if (xmlInvalid) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "IDTA v3.0 Environment in aasx/data.xml has invalid namespace or root element."));
            }
            if (aasSpecMismatch) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "AASX aas-spec integrity mismatch between aasx/data.json and package_manifest.json."));
            }
            // These indexers assume both arrays exist. A missing property gives null, and AsArray
            // then throws.
            JsonArray shellsJsonArr = envObj["assetAdministrationShells"].AsArray();
            JsonArray smsJsonArr = envObj["submodels"].AsArray();
            // The lean layout applies when the manifest names IDTA-LEAN-FILE-HYBRID-1, or when any
            // submodel passes the handover-documentation test.
            bool hasLean = mDoc.ContainsKey("submodelArchitecture") && mDoc["submodelArchitecture"] != null && mDoc["submodelArchitecture"].GetValue<string>() == "IDTA-LEAN-FILE-HYBRID-1" ||
                           SeqModule.Exists<JsonNode>(ArchitectureChecks.SharedHandoverDocumentationTest, smsJsonArr);
            // A lean package needs at least 3 submodels, and any other needs 7. For example, 5
            // submodels without the lean marker fails with ">= 7".
            int expected = hasLean ? 3 : 7;
            if (shellsJsonArr.Count < 1 || smsJsonArr.Count < expected) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("IDTA Environment in aasx/data.json must contain >= 1 shell and >= %d submodels.")).Invoke(expected)));
            }
            return ele(aasxBytes, files, mDoc, parsedEntries, sourceDs2, sdf, meta, twinSha, canonTwin, hmiTagsText, dataJsonText, shellsJsonArr, smsJsonArr, hasLean, null);
        }
        internal static FSharpResult<VerifiedAasxPackage, Tuple<string, string>> VerifySealedCompilerOutput(byte[] aasxBytes, FSharpMap<string, byte[]> files, JsonObject mDoc, List<AasxEntryDigest> parsedEntries, byte[] rawModelBytes, string sourceDs2, SdfDocument sdf, Unit unitVar)
        {
            var cir = IrLowering.lowerSdfToIr(sdf, 10);
            // The seal metadata is rebuilt from the given source, and the stored seal values are
            // compared against it.
            EnrichedSdfMetadata meta = CoreEngine.buildEnrichedSdfMetadata(sourceDs2, sdf, 10);
            string sealedSdfText = utf8NoBom.GetString(files["aasx/files/01_runtime_ir/sealed_sdf.json"]);
            JsonObject sealedSdfDoc = JsonNode.Parse(sealedSdfText).AsObject();
            JsonObject seal = sealedSdfDoc["platformSeal"].AsObject();
            string sealDigest = seal["sealDigest"].GetValue<string>();
            string sourceSha256 = seal["sourceSha256"].GetValue<string>();
            bool readOnly = seal["readOnly"].GetValue<bool>();
            string mSeal = mDoc["sealDigest"].GetValue<string>();
            string mSource = mDoc["sourceSha256"].GetValue<string>();
            FSharpOption<string> sealedNorm = seal.ContainsKey("normalizedSourceSha256") && seal["normalizedSourceSha256"] != null ? FSharpOption<string>.Some(seal["normalizedSourceSha256"].GetValue<string>()) : null;
            FSharpOption<string> mNorm = mDoc.ContainsKey("normalizedSourceSha256") && mDoc["normalizedSourceSha256"] != null ? FSharpOption<string>.Some(mDoc["normalizedSourceSha256"].GetValue<string>()) : null;
            FSharpOption<string> mModelDigest = mDoc.ContainsKey("modelDs2Sha256") && mDoc["modelDs2Sha256"] != null ? FSharpOption<string>.Some(mDoc["modelDs2Sha256"].GetValue<string>()) : null;
            string rawSha = $"sha256:{Convert.ToHexString(SHA256.HashData(rawModelBytes)).ToLowerInvariant()}";
            // The compile digest hashes the source with a BOM in front. GetBytes still encodes the
            // U+FEFF character, so a seal made over BOM-prefixed text also matches.
            string compileText = "\uFEFF" + sourceDs2;
            string compileSha = $"sha256:{Convert.ToHexString(SHA256.HashData(utf8NoBom.GetBytes(compileText))).ToLowerInvariant()}";
            bool sealMismatch;
            // When the seal and the manifest both carry a normalized-source digest, the two must
            // be equal and must match either the rebuilt normalized digest or the BOM-prefixed
            // digest. Otherwise, both sourceSha256 values must equal the rebuilt one.
            if (sealedNorm != null && mNorm != null) {
                sealMismatch = !(sealedNorm.Value.Equals(mNorm.Value) && (sealedNorm.Value.Equals(meta.Seal.NormalizedSourceSha256) || sealedNorm.Value.Equals(compileSha)));
            } else {
                sealMismatch = !(sourceSha256.Equals(meta.Seal.SourceSha256) && mSource.Equals(meta.Seal.SourceSha256));
            }
            // modelDs2Sha256 is optional. When present, it must equal the hash of the raw model
            // bytes, and any mismatch is OR-ed into sealMismatch.
            if (mModelDigest != null) {
                sealMismatch |= mModelDigest.Value != rawSha;
            }
            // Every one of these must hold: the seal is readOnly, both seal digests equal the
            // rebuilt one, and the seal and manifest sourceSha256 agree.
            if (!readOnly || !sealDigest.Equals(meta.Seal.SealDigest) || !mSeal.Equals(meta.Seal.SealDigest) || !sourceSha256.Equals(mSource) || sealMismatch) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "Compiler sealDigest or sourceSha256 mismatch between model.ds2, sealed_sdf.json, and package_manifest.json."));
            }
            string twinBindingText = utf8NoBom.GetString(files["aasx/files/00_source/twin.binding.json"]);
            // Unlike the DSL-source path, twin.binding.json is required here. The indexer throws
            // if it is missing, and its text is always passed as Some.
            var twinRes = TwinBinding.canonicalizeOrDefault(FSharpOption<string>.Some(twinBindingText), sdf, cir);
            if (twinRes.Tag != 0) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(twinRes.ErrorValue);
            }
            // Item2 is the value compared with the manifest's twinBindingSha256, and Item1 is
            // forwarded as the canonical twin text.
            string canonical = twinRes.ResultValue.Item2;
            string canon = twinRes.ResultValue.Item1;
            string twinSha = mDoc["twinBindingSha256"].GetValue<string>();
            if (twinSha != canonical) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "twinBindingSha256 mismatch in package_manifest.json."));
            }
            string hmiText = utf8NoBom.GetString(files["aasx/files/03_hmi_scada/hmi-tags.json"]);
            string canonHmi = hmiText;
            JsonObject hmiDoc = JsonNode.Parse(canonHmi).AsObject();
            // A missing or null count becomes -1, so only an explicit 0 passes. A non-integer
            // value throws in GetValue.
            int hmiWriteTags = hmiDoc.ContainsKey("directPhysicalOutputWriteTags") && hmiDoc["directPhysicalOutputWriteTags"] != null ? hmiDoc["directPhysicalOutputWriteTags"].GetValue<int>() : -1;
            if (hmiWriteTags != 0) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "HMI contract violation: directPhysicalOutputWriteTags must equal 0."));
            }
            // The twin digest (Item2), the canonical twin text (Item1) and the raw HMI text are
            // passed on for the final spec-data checks.
            return VerifySpecDataIntegrity(aasxBytes, files, mDoc, parsedEntries, sourceDs2, sdf, meta, canonical, canon, hmiText, null);
        }
        internal static FSharpResult<VerifiedAasxPackage, Tuple<string, string>> VerifyPackageManifest(byte[] aasxBytes, FSharpMap<string, byte[]> files, Unit unitVar)
        {
            // Any exception in this block is turned into a tampered-package error with the
            // exception message. This includes a missing manifest entry, bad JSON, or a wrong
            // value type.
            try {
                string manifestText = utf8NoBom.GetString(files["aasx/files/04_proofs_and_docs/package_manifest.json"]);
                JsonObject mDoc = JsonNode.Parse(manifestText).AsObject();
                // A missing schema becomes an empty string, and a missing readOnly becomes false.
                // Both then fail the check below.
                string schema = mDoc.ContainsKey("schema") && mDoc["schema"] != null ? mDoc["schema"].GetValue<string>() : "";
                bool readOnly = mDoc.ContainsKey("readOnly") && mDoc["readOnly"] != null && mDoc["readOnly"].GetValue<bool>();
                if (schema != "melronor-aasx-manifest/1.0" || !readOnly) {
                    return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "package_manifest.json schema or readOnly=true seal is invalid."));
                }
                // Only a manifest with the exact schema string and readOnly set to true reaches
                // elh.
                return elh(aasxBytes, files, mDoc, null);
            } catch (Exception ex) {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Failed to verify sealed AASX package: %s")).Invoke(ex.Message)));
            }
        }
    }
}
