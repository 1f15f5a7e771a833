/*
 * Builds AASX packages from a model.ds2 source. A chain of wrappers funnels into
 * buildCompiledPackageCoreInternal, which rejects blank source and otherwise delegates to
 * BuildAasxPackage. The studio save path calls that core in lean mode. On success it repackages
 * the compiled result and passes it through an optional shared post-processing hook. On any build
 * error it builds a draft archive from the source itself, recording the error, with identifiers
 * taken from a SHA-256 hash of name plus source so the same input always yields the same ids; the
 * archive entries are sorted ordinally and zipped by createDeterministicZip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Aas.AasType2Model;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Returns the build result paired with an int that the studio save path reads as the
        /// submodel count. Whitespace-only or null source fails with AAS-E422_EMPTY_SOURCE without
        /// calling BuildAasxPackage. Every other argument is forwarded in order, with null as the
        /// final one.
        /// </summary>
        internal static FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>> buildCompiledPackageCoreInternal(string rawSource, FSharpOption<string> documentNameOpt, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> uiSessionJsonOpt, FSharpOption<string> targetProfileOpt, int scanPeriodMs, FSharpOption<Melronor.Runtime.VerificationReport> verifyOpt, FSharpOption<string> sealedSdfJsonOpt, bool preserveRawSourceBytes, bool allowDefaultTwinFallback, bool leanHybridMode, FSharpOption<Melronor.Core.SdfDocument> preParsedSdfOpt, bool omitHeavyResultFields)
        {
            if (string.IsNullOrWhiteSpace(rawSource))
            {
                return FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>>.NewError(Tuple.Create("AAS-E422_EMPTY_SOURCE", "Authoring SSOT model.ds2 source must not be empty."));
            }
            return BuildAasxPackage(rawSource, documentNameOpt, twinBindingJsonOpt, uiSessionJsonOpt, targetProfileOpt, scanPeriodMs, verifyOpt, sealedSdfJsonOpt, preserveRawSourceBytes, allowDefaultTwinFallback, leanHybridMode, preParsedSdfOpt, omitHeavyResultFields, null);
        }

        /// <summary>
        /// Runs the core with omitHeavyResultFields set to false and drops the int from the Ok
        /// tuple. An error tuple is rewrapped unchanged.
        /// </summary>
        internal static FSharpResult<AasxBuildResult, Tuple<string, string>> buildCompiledPackageCoreWithSdf(string rawSource, FSharpOption<string> documentNameOpt, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> uiSessionJsonOpt, FSharpOption<string> targetProfileOpt, int scanPeriodMs, FSharpOption<Melronor.Runtime.VerificationReport> verifyOpt, FSharpOption<string> sealedSdfJsonOpt, bool preserveRawSourceBytes, bool allowDefaultTwinFallback, bool leanHybridMode, FSharpOption<Melronor.Core.SdfDocument> preParsedSdfOpt)
        {
            FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>> result = buildCompiledPackageCoreInternal(rawSource, documentNameOpt, twinBindingJsonOpt, uiSessionJsonOpt, targetProfileOpt, scanPeriodMs, verifyOpt, sealedSdfJsonOpt, preserveRawSourceBytes, allowDefaultTwinFallback, leanHybridMode, preParsedSdfOpt, false);
            if (result.IsError)
            {
                return FSharpResult<AasxBuildResult, Tuple<string, string>>.NewError(result.ErrorValue);
            }
            return FSharpResult<AasxBuildResult, Tuple<string, string>>.NewOk(result.ResultValue.Item1);
        }

        /// <summary>
        /// Same as the SDF variant, with no pre-parsed SDF document supplied.
        /// </summary>
        internal static FSharpResult<AasxBuildResult, Tuple<string, string>> buildCompiledPackageCore(string rawSource, FSharpOption<string> documentNameOpt, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> uiSessionJsonOpt, FSharpOption<string> targetProfileOpt, int scanPeriodMs, FSharpOption<Melronor.Runtime.VerificationReport> verifyOpt, FSharpOption<string> sealedSdfJsonOpt, bool preserveRawSourceBytes, bool allowDefaultTwinFallback, bool leanHybridMode)
        {
            return buildCompiledPackageCoreWithSdf(rawSource, documentNameOpt, twinBindingJsonOpt, uiSessionJsonOpt, targetProfileOpt, scanPeriodMs, verifyOpt, sealedSdfJsonOpt, preserveRawSourceBytes, allowDefaultTwinFallback, leanHybridMode, null);
        }

        /// <summary>
        /// Public entry with no document name and no UI session. Raw source bytes are not
        /// preserved, default twin fallback is off and lean hybrid mode is off.
        /// </summary>
        public static FSharpResult<AasxBuildResult, Tuple<string, string>> buildPackage(string rawSource, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> targetProfileOpt, int scanPeriodMs, FSharpOption<Melronor.Runtime.VerificationReport> verifyOpt, FSharpOption<string> sealedSdfJsonOpt)
        {
            return buildCompiledPackageCore(rawSource, null, twinBindingJsonOpt, null, targetProfileOpt, scanPeriodMs, verifyOpt, sealedSdfJsonOpt, false, false, false);
        }

        /// <summary>
        /// Reads and writes a field in AasSharedData, so a value set here is seen by every reader
        /// of that shared field. Null (None) means no post-processing is applied.
        /// </summary>
        internal static FSharpOption<FSharpFunc<StudioAasxSaveResult, StudioAasxSaveResult>> postProcessStudioSavePackageHook
        {
            get { return global::AasRepositoryHelpers.AasSharedData.PostProcessSaveHook; }
            set { global::AasRepositoryHelpers.AasSharedData.PostProcessSaveHook = value; }
        }

        /// <summary>
        /// Builds the draft archive used when compilation failed. buildStudioSavePackageWithSdf
        /// calls it only with an Error result, whose code and message become CompileDiagnosticCode
        /// and CompileDiagnosticMessage in the SequenceControlData submodel.
        /// </summary>
        internal static StudioAasxSaveResult BuildStudioSaveArchive(FSharpOption<string> documentNameOpt, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> uiSessionJsonOpt, string src, FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>> matchValue, Unit unitVar)
        {
            string code = matchValue.ErrorValue.Item1;
            string msg = matchValue.ErrorValue.Item2;
            // An absent or blank document name falls back to the fixed default file name;
            // otherwise the name is trimmed.
            string documentName = documentNameOpt != null && !string.IsNullOrWhiteSpace(documentNameOpt.Value)
                ? documentNameOpt.Value.Trim()
                : "새 흐름.aasx";
            // Removes one trailing .aasx, .melronor or .ds2 extension, ignoring case, so "Line.AASX"
            // becomes "Line". A name that is only an extension becomes empty and falls back to the
            // default below.
            string stripped = Regex.Replace(documentName, "\\.(?:aasx|melronor|ds2)$", "", RegexOptions.IgnoreCase).Trim();
            // The project name falls back to a fixed default when stripping leaves nothing.
            string name = string.IsNullOrWhiteSpace(stripped) ? "새_흐름" : stripped;
            // The hash input is name, newline, then source. Renaming a document therefore changes
            // every derived id even when the source is identical.
            byte[] payload = utf8NoBom.GetBytes(name + "\n" + src);
            string digest = "sha256:" + Convert.ToHexString(SHA256.HashData(payload)).ToLowerInvariant();
            // Skips the 7-character "sha256:" prefix and keeps the first 32 of the 64 hex digits.
            // This value is the suffix shared by all the urn identifiers built below.
            string docHash = digest.Substring(7, 32);

            FSharpOption<string> twinBindingOpt = null;
            // A binding is kept only if it parses as a JSON object whose schema is
            // "melronor-twin-binding/1" or "melronor-twin-binding/1.1". Malformed JSON, a non-string
            // schema (GetValue throws) or any other schema drops the binding silently instead of
            // failing the save.
            if (AasType2Model.hasExplicitTwinBinding(twinBindingJsonOpt) && twinBindingJsonOpt != null && !string.IsNullOrWhiteSpace(twinBindingJsonOpt.Value))
            {
                try
                {
                    // A top-level value that is not an object, such as an array or string, leaves
                    // the binding absent.
                    if (JsonNode.Parse(twinBindingJsonOpt.Value) is JsonObject root)
                    {
                        string schemaId = root.ContainsKey("schema") && root["schema"] != null ? root["schema"].GetValue<string>() : "";
                        if (string.Equals(schemaId, "melronor-twin-binding/1") || string.Equals(schemaId, "melronor-twin-binding/1.1"))
                        {
                            // Stores the canonical text, which is both the bytes written to
                            // twin.binding.json and the input hashed for TwinBindingSha256. The
                            // two therefore always agree.
                            twinBindingOpt = FSharpOption<string>.Some(TwinBinding.toCanonicalJsonString(root));
                        }
                    }
                }
                catch (Exception)
                {
                    twinBindingOpt = null;
                }
            }

            // Each tuple holds the archive path, content type, file bytes and a group label. Only
            // the path and the bytes reach the zip.
            var result = new List<Tuple<string, string, byte[], string>>();
            byte[] srcBytes = utf8NoBom.GetBytes(src);
            result.Add(Tuple.Create("aasx/files/00_source/model.ds2", "text/plain", srcBytes, "SequenceControlData"));
            if (twinBindingOpt != null)
            {
                result.Add(Tuple.Create("aasx/files/00_source/twin.binding.json", "application/json", utf8NoBom.GetBytes(twinBindingOpt.Value), "SequenceControlData"));
            }
            // The thumbnail is always included, whatever the inputs.
            result.Add(Tuple.Create("aasx/ds_aasx_thumbnail_icon.png", "image/png", DsAasxThumbnail.bytes(), "SequenceControlData"));
            if (uiSessionJsonOpt != null && !string.IsNullOrWhiteSpace(uiSessionJsonOpt.Value))
            {
                // Line endings are normalized and a trailing newline is ensured, so "{}" is stored
                // as "{}\n" and a text that already ends in "\n" is left as is.
                string uiText = normalizeLf(uiSessionJsonOpt.Value);
                string normalized = uiText.EndsWith("\n", StringComparison.Ordinal) ? uiText : uiText + "\n";
                result.Add(Tuple.Create("aasx/files/00_source/ui-session.json", "application/json", utf8NoBom.GetBytes(normalized), "SequenceControlData"));
            }
            // The ordinal sort by path makes the order independent of insertion. For example,
            // "aasx/ds_aasx_thumbnail_icon.png" comes before "aasx/files/00_source/model.ds2"
            // because 'd' sorts before 'f'.
            FSharpList<Tuple<string, string, byte[], string>> artifacts = ListModule.OfSeq(result.OrderBy(entry => entry.Item1, StringComparer.Ordinal));

            // Unlike digest, this hash covers only the source bytes, so it matches the stored
            // model.ds2 entry.
            string sourceSha = "sha256:" + Convert.ToHexString(SHA256.HashData(srcBytes)).ToLowerInvariant();
            string twinUuid = $"urn:melronor:aas:shell:studio-draft:{docHash}";
            string assetUuid = $"urn:melronor:aas:asset:studio-draft:{docHash}";
            string nameplateUuid = $"urn:melronor:aas:nameplate:studio-draft:{docHash}";
            string sceSubUuid = $"urn:melronor:aas:sm:studio-draft:{docHash}:SequenceControlData";
            // The language tag is "ko" if any character of the project name passes HangulCheck,
            // and "en" otherwise. It affects only the ManufacturerProductDesignation entry.
            bool isKorean = SeqModule.Exists(IsHangulCharacter.HangulCheck, name);
            string defaultLang = isKorean ? "ko" : "en";

            // The product URI reuses the asset urn. The order code and serial number come from
            // docHash: a docHash starting "3fa9c01b7d2e" gives order code "MELRONOR-3FA9C01B" and
            // serial number "3fa9c01b7d2e".
            var nameplateSm = new AasSubmodelDoc(nameplateUuid, "Nameplate", FSharpOption<string>.Some("Digital Nameplate"), "https://admin-shell.io/idta/nameplate/3/0/Nameplate", "IDTA 02006-3-0 Digital Nameplate (User-Owned Asset Identity)",
                MapModule.Empty<string, string>(),
                ListModule.OfArray(new AasElementNode[]
                {
                    AasElementNode.NewAasProp("URIOfTheProduct", FSharpOption<string>.Some("URI of the product"), AasValueType.XsAnyUri, assetUuid, false),
                    AasElementNode.NewAasMlp("ManufacturerName", FSharpOption<string>.Some("Manufacturer name"), ListModule.OfArray(new[] { Tuple.Create("en", "ValleZo") })),
                    AasElementNode.NewAasMlp("ManufacturerProductDesignation", FSharpOption<string>.Some("Manufacturer product designation"), ListModule.OfArray(new[] { Tuple.Create(defaultLang, name) })),
                    AasElementNode.NewAasSmc("AddressInformation", FSharpOption<string>.Some("Address information"), ListModule.OfArray(new AasElementNode[]
                    {
                        AasElementNode.NewAasMlp("Street", FSharpOption<string>.Some("Street"), ListModule.OfArray(new[] { Tuple.Create("en", "ValleZo Digital Twin Campus") })),
                        AasElementNode.NewAasMlp("Zipcode", FSharpOption<string>.Some("Zipcode"), ListModule.OfArray(new[] { Tuple.Create("en", "00000") })),
                        AasElementNode.NewAasMlp("CityTown", FSharpOption<string>.Some("City or town"), ListModule.OfArray(new[] { Tuple.Create("en", "Seoul") })),
                        AasElementNode.NewAasMlp("NationalCode", FSharpOption<string>.Some("National code"), ListModule.OfArray(new[] { Tuple.Create("en", "KR") }))
                    })),
                    AasElementNode.NewAasProp("OrderCodeOfManufacturer", FSharpOption<string>.Some("Order code of manufacturer"), AasValueType.XsString, "MELRONOR-" + docHash.Substring(0, 8).ToUpperInvariant(), false),
                    AasElementNode.NewAasProp("SerialNumber", FSharpOption<string>.Some("Serial number"), AasValueType.XsString, docHash.Substring(0, 12), false),
                    AasElementNode.NewAasProp("YearOfConstruction", FSharpOption<string>.Some("Year of construction"), AasValueType.XsString, "2026", false)
                }));

            // Entries for which ArtifactNodeMapper returns None get no element. They are still
            // written to the archive and listed as overlay targets.
            FSharpList<AasElementNode> artifactElements = ListModule.Choose(ArtifactNodeMapper.SourceNodeBuilder, artifacts);
            var sceBuilder = new List<AasElementNode>();
            FSharpList<Tuple<string, string, string>> artifactQualifiers = ListModule.OfArray(new[] { Tuple.Create("melronor:owner", "xs:string", "ds2-compiler") });
            // These properties mark the package as a draft and carry the compile diagnostic. A
            // saved file that failed to compile still records why.
            sceBuilder.Add(AasElementNode.NewAasProp("ArtifactGroupId", null, AasValueType.XsString, "DS2-ART-00-SOURCE-TWIN", true));
            sceBuilder.Add(AasElementNode.NewAasProp("ArtifactState", null, AasValueType.XsString, "Draft", true));
            sceBuilder.Add(AasElementNode.NewAasProp("AuthoringState", null, AasValueType.XsString, "DRAFT", true));
            sceBuilder.Add(AasElementNode.NewAasProp("ProjectName", null, AasValueType.XsString, name, true));
            sceBuilder.Add(AasElementNode.NewAasProp("DocumentName", null, AasValueType.XsString, documentName, true));
            sceBuilder.Add(AasElementNode.NewAasProp("CompileDiagnosticCode", null, AasValueType.XsString, code, true));
            sceBuilder.Add(AasElementNode.NewAasProp("CompileDiagnosticMessage", null, AasValueType.XsString, msg, true));
            // Stores the source hash after passing it through stripShaPrefix rather than the
            // prefixed string.
            sceBuilder.Add(AasElementNode.NewAasProp("SourceSha256", null, AasValueType.XsString, AasType2Model.stripShaPrefix(sourceSha), true));
            if (twinBindingOpt != null)
            {
                // Hashes the canonical binding text, the same bytes written to the archive, and is
                // added only when a binding survived validation.
                string twinSha = "sha256:" + Convert.ToHexString(SHA256.HashData(utf8NoBom.GetBytes(twinBindingOpt.Value))).ToLowerInvariant();
                sceBuilder.Add(AasElementNode.NewAasProp("TwinBindingSha256", null, AasValueType.XsString, AasType2Model.stripShaPrefix(twinSha), true));
            }
            // The artifact list is added only when at least one artifact mapped to an element, so
            // an empty SubmodelList is never emitted.
            if (!artifactElements.IsEmpty)
            {
                sceBuilder.Add(AasType2Model.SubmodelList("SourceAndTwinArtifacts", "ArtifactFile", "SourceAndTwinArtifacts", FSharpOption<string>.Some("DS2 Source, 3D Twin Binding & UI Session"), artifactElements));
            }
            FSharpList<AasElementNode> sceProps = ListModule.OfSeq(sceBuilder);
            var sceSm = new AasSubmodelDoc(sceSubUuid, "SequenceControlData", FSharpOption<string>.Some("SequenceControlData"), "https://vallezo.com/smt/SequenceControlData/1/0", "Studio authoring draft sequence status", MapModule.Empty<string, string>(),
                ListModule.OfArray(new AasElementNode[]
                {
                    AasElementNode.NewAasProp("SystemName", null, AasValueType.XsString, name, true),
                    AasElementNode.NewAasSmcQual("ControlArtifacts", FSharpOption<string>.Some("Control Model & Twin Artifacts"), artifactQualifiers, sceProps),
                    AasElementNode.NewAasSmcQual("UserAnnotations", FSharpOption<string>.Some("User Annotations"), ListModule.OfArray(new[] { Tuple.Create("melronor:owner", "xs:string", "user-shared") }), FSharpList<AasElementNode>.Empty)
                }));
            // The shell lists the nameplate submodel first and then SequenceControlData.
            // subRecords keeps the same order when the environment JSON is built.
            var shellSpec = new AasShellDoc(twinUuid, AasType2Model.makeScopedIdShort("AAS", name), FSharpOption<string>.Some(name), "StudioAuthoringDraft", assetUuid, ListModule.OfArray(new[] { nameplateUuid, sceSubUuid }));
            FSharpList<AasSubmodelDoc> subRecords = ListModule.OfArray(new[] { nameplateSm, sceSm });
            string data = AasType2Model.environmentToIdtaJson(ListModule.OfArray(new[] { shellSpec }), subRecords);
            // Overlay targets cover every artifact path, including those that got no element. The
            // relationships file and the content types are built from this same list.
            FSharpList<string> overlayTargets = ListModule.Map(FSharpFunc<Tuple<string, string, byte[], string>, string>.FromConverter(entry => entry.Item1), artifacts);
            byte[] dataRels = utf8NoBom.GetBytes(buildSpecSupplRelsXml(overlayTargets));
            // The fixed OPC and AASX entries come first, followed by the artifacts in their sorted
            // order. createDeterministicZip receives exactly this sequence.
            FSharpList<Tuple<string, byte[]>> entries = ListModule.Append(
                ListModule.OfArray(new[]
                {
                    Tuple.Create("[Content_Types].xml", utf8NoBom.GetBytes(buildOpcContentTypesXmlForEntries(overlayTargets))),
                    Tuple.Create("_rels/.rels", utf8NoBom.GetBytes(buildDsRootRelsXml())),
                    Tuple.Create("aasx/aasx-origin", utf8NoBom.GetBytes("Intentionally empty.\n")),
                    Tuple.Create("aasx/_rels/aasx-origin.rels", utf8NoBom.GetBytes(buildSingleJsonOriginRelsXml())),
                    Tuple.Create("aasx/_rels/data.json.rels", dataRels),
                    Tuple.Create("aasx/data.json", utf8NoBom.GetBytes(data))
                }),
                ListModule.Map(FSharpFunc<Tuple<string, string, byte[], string>, Tuple<string, byte[]>>.FromConverter(entry => Tuple.Create(entry.Item1, entry.Item3)), artifacts));
            // The zip bytes are hashed for the result. With the fixed entry order, identical
            // inputs give identical bytes and the same hash.
            byte[] zip = createDeterministicZip(entries);
            // The artifact count is three or four depending on the twin binding and UI session.
            // The submodel count is always two here.
            return new StudioAasxSaveResult(
                zip,
                "sha256:" + Convert.ToHexString(SHA256.HashData(zip)).ToLowerInvariant(),
                "IDTA-01005-3-0-STUDIO-AUTHORING",
                name,
                artifacts.Length,
                subRecords.Length);
        }

        public static StudioAasxSaveResult buildStudioSavePackageWithSdf(string rawSource, FSharpOption<string> documentNameOpt, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> uiSessionJsonOpt, FSharpOption<string> targetProfileOpt, int scanPeriodMs, FSharpOption<Melronor.Core.SdfDocument> preParsedSdfOpt)
        {
            // Null becomes an empty string. The core then returns the empty-source error, and a
            // draft archive is built with empty source.
            rawSource = rawSource ?? "";
            // No verification report or sealed SDF is passed. Raw bytes are preserved, default
            // twin fallback is allowed, lean mode is on and heavy result fields are omitted.
            FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>> buildResult = buildCompiledPackageCoreInternal(rawSource, documentNameOpt, twinBindingJsonOpt, uiSessionJsonOpt, targetProfileOpt, scanPeriodMs, null, null, true, true, true, preParsedSdfOpt, true);
            if (buildResult.IsOk)
            {
                int submodelCount = buildResult.ResultValue.Item2;
                AasxBuildResult res = buildResult.ResultValue.Item1;
                // The artifact count is taken from the length of EntryDigestList. The submodel
                // count comes from the int that the core returned.
                var leanResult = new StudioAasxSaveResult(
                    res.AasxFileBytes,
                    res.AasxFileSha256Hex,
                    "IDTA-01005-3-0-LEAN-STANDARD",
                    res.ProjectTitle,
                    res.EntryDigestList.Length,
                    submodelCount);
                // The hook is read once and applied only to successful lean results. Draft
                // archives returned below are never passed through it.
                FSharpOption<FSharpFunc<StudioAasxSaveResult, StudioAasxSaveResult>> hook = postProcessStudioSavePackageHook;
                if (hook != null)
                {
                    return hook.Value.Invoke(leanResult);
                }
                return leanResult;
            }
            // Every build error, including an empty source, produces a draft archive rather than a
            // failure.
            return BuildStudioSaveArchive(documentNameOpt, twinBindingJsonOpt, uiSessionJsonOpt, rawSource, buildResult, null);
        }

        public static StudioAasxSaveResult buildStudioSavePackage(string rawSource, FSharpOption<string> documentNameOpt, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> uiSessionJsonOpt, FSharpOption<string> targetProfileOpt, int scanPeriodMs)
        {
            // Delegates with no pre-parsed SDF, so parsing is left to the core build.
            return buildStudioSavePackageWithSdf(rawSource, documentNameOpt, twinBindingJsonOpt, uiSessionJsonOpt, targetProfileOpt, scanPeriodMs, null);
        }
    }
}
