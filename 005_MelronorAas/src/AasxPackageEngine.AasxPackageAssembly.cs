/*
 * Turns a model source text into a zipped package of shells, submodels and supplementary files. It
 * returns either the archive with its digests or a code and message from the first failing stage.
 * The source may first be consolidated with its twin binding. It is then stripped of a byte-order
 * mark, line-normalized, parsed, lowered to IR and checked for address collisions before the twin
 * binding is canonicalized. Lean hybrid mode packs only the source, an explicit twin binding, a UI
 * session and the thumbnail, while the full path adds runtime IR, PLC code, bindings, HMI tags, a
 * receipt and a manifest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Security.Cryptography;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Returns Ok with the built result and the number of submodels written to data.json, or
        /// Error with a (code, message) pair from the first failing stage. The trailing Unit
        /// argument carries no data. In the full path omitHeavyResultFields only trims what the
        /// result object carries. In lean mode it also chooses between building the archive here
        /// and handing the precomputed pieces to the other BuildAasxPackage overload.
        /// </summary>
        internal static FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>> BuildAasxPackage(string rawSource, FSharpOption<string> documentNameOpt, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> uiSessionJsonOpt, FSharpOption<string> targetProfileOpt, int scanPeriodMs, FSharpOption<Melronor.Runtime.VerificationReport> verifyOpt, FSharpOption<string> sealedSdfJsonOpt, bool preserveRawSourceBytes, bool allowDefaultTwinFallback, bool leanHybridMode, FSharpOption<SdfDocument> preParsedSdfOpt, bool omitHeavyResultFields, Unit unitVar)
        {
            string workingSource;
            FSharpOption<string> workingTwinBinding;
            bool wasConsolidated;
            // When consolidation applies, both the source and the twin binding are replaced by the
            // returned pair and every later step works on those. Otherwise the inputs pass through
            // unchanged. wasConsolidated decides below whether a caller-supplied pre-parsed
            // document may be reused.
            var opt = tryConsolidateLib3dPreviewDs2(rawSource, twinBindingJsonOpt);
            if (opt != null)
            {
                var pair = opt.Value;
                workingSource = pair.Item1;
                workingTwinBinding = pair.Item2;
                wasConsolidated = true;
            }
            else
            {
                workingSource = rawSource;
                workingTwinBinding = twinBindingJsonOpt;
                wasConsolidated = false;
            }
            // Only a single leading U+FEFF is removed, compared ordinally. noBom is also the text
            // later handed to an engineering artifact provider, so the provider sees the source
            // without the mark but before normalizeLf.
            var noBom = workingSource.StartsWith("\uFEFF", StringComparison.Ordinal) ? workingSource.Substring(1) : workingSource;
            var normalizedSource = normalizeLf(noBom);
            // With preserveRawSourceBytes, the packed model.ds2 and its hash keep the working text
            // exactly as given, mark included. Otherwise they use the BOM-stripped text after
            // normalizeLf. Parsing and PLC compilation always use the normalized text.
            var sourceForHash = preserveRawSourceBytes ? workingSource : normalizedSource;
            // Clamps the scan period to at least 1 ms: 0 or -20 both become 1, while 10 stays 10.
            // The clamped value feeds IR lowering, metadata, PLC compile, the engineering provider
            // request and the placeholder verification report.
            var safeScan = Math.Max(1, scanPeriodMs);
            FSharpResult<SdfDocument, Tuple<string, string>> parseResult;
            // A pre-parsed document is reused only when no consolidation took place, because after
            // consolidation it would describe rawSource rather than the text actually being
            // packaged.
            if (!wasConsolidated && preParsedSdfOpt != null)
            {
                parseResult = FSharpResult<SdfDocument, Tuple<string, string>>.NewOk(preParsedSdfOpt.Value);
            }
            else
            {
                parseResult = ParseAnalyzeOrError(normalizedSource, null);
            }
            if (parseResult.Tag == FSharpResult<SdfDocument, Tuple<string, string>>.Tags.Error)
            {
                return FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>>.NewError(parseResult.ErrorValue);
            }
            var sdf = parseResult.ResultValue;
            FSharpResult<Melronor.Ir.ControlProjectIr, Tuple<string, string>> irResult;
            // Any exception from lowering is caught and becomes an Error with code
            // HOST-E422_IR_LOWERING_FAILED and the exception message, so callers receive a result
            // instead of a throw.
            try
            {
                irResult = FSharpResult<Melronor.Ir.ControlProjectIr, Tuple<string, string>>.NewOk(Melronor.Ir.IrLowering.lowerSdfToIr(sdf, safeScan));
            }
            catch (Exception ex)
            {
                irResult = FSharpResult<Melronor.Ir.ControlProjectIr, Tuple<string, string>>.NewError(Tuple.Create("HOST-E422_IR_LOWERING_FAILED", ex.Message));
            }
            if (irResult.Tag == FSharpResult<Melronor.Ir.ControlProjectIr, Tuple<string, string>>.Tags.Error)
            {
                return FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>>.NewError(irResult.ErrorValue);
            }
            var ir = irResult.ResultValue;
            FSharpResult<Unit, Tuple<string, string>> addressCollisionResult;
            // Lean hybrid mode skips the address collision check entirely and treats the IR as
            // collision-free.
            if (leanHybridMode)
            {
                addressCollisionResult = FSharpResult<Unit, Tuple<string, string>>.NewOk(null);
            }
            else
            {
                var collisionCheck = Melronor.Codegen.PlcProgram.validateAddressCollisions(
                    FSharpOption<SdfDocument>.Some(sdf), Melronor.Codegen.CodegenEngine.projectForPlcCodegen(ir));
                // An Error carrying an empty conflict list counts as success. Only the first
                // conflict is reported, as its first item, a colon and its fourth item. For
                // example, a conflict ("Pump1", _, _, "overlaps Valve2") yields the message
                // "Pump1: overlaps Valve2".
                if (collisionCheck.Tag == FSharpResult<Unit, FSharpList<Tuple<string, string, string, string>>>.Tags.Error && !collisionCheck.ErrorValue.IsEmpty)
                {
                    var conflicts = collisionCheck.ErrorValue;
                    var firstConflict = conflicts.Head;
                    var detail = firstConflict.Item4;
                    var varName = firstConflict.Item1;
                    addressCollisionResult = FSharpResult<Unit, Tuple<string, string>>.NewError(
                        Tuple.Create("EXPORT-E422_ADDRESS_COLLISION", varName + ": " + detail));
                }
                else
                {
                    addressCollisionResult = FSharpResult<Unit, Tuple<string, string>>.NewOk(null);
                }
            }
            if (addressCollisionResult.Tag == FSharpResult<Unit, Tuple<string, string>>.Tags.Error)
            {
                return FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>>.NewError(addressCollisionResult.ErrorValue);
            }
            var hasExplicitTwinBinding = AasType2Model.hasExplicitTwinBinding(workingTwinBinding);
            FSharpResult<Tuple<string, string>, Tuple<string, string>> twinCanonResult;
            // In lean mode with no explicit binding, canonicalization is skipped and both the JSON
            // and its digest are empty strings. The lean path below checks for an explicit binding
            // again before packing or reporting them.
            if (leanHybridMode && !hasExplicitTwinBinding)
            {
                twinCanonResult = FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewOk(Tuple.Create("", ""));
            }
            else
            {
                var twinCanon = TwinBinding.canonicalizeOrDefault(workingTwinBinding, sdf, ir);
                // The repair path runs only when canonicalization fails and
                // allowDefaultTwinFallback is set. Without the flag, the canonicalization error is
                // returned unchanged by the check after this block.
                if (twinCanon.Tag == FSharpResult<Tuple<string, string>, Tuple<string, string>>.Tags.Error && allowDefaultTwinFallback)
                {
                    FSharpOption<string> fallbackTwinJson;
                    if (workingTwinBinding != null && !string.IsNullOrWhiteSpace(workingTwinBinding.Value))
                    {
                        try
                        {
                            var parsed = JsonNode.Parse(workingTwinBinding.Value);
                            // An object binding keeps its fields but has its schema forced to
                            // melronor-twin-binding/1. A bare array is wrapped as the instances of
                            // a new object with that schema. Any other JSON value, or unparseable
                            // text, leads straight to the default binding.
                            if (parsed is JsonObject obj)
                            {
                                var cloned = obj.DeepClone().AsObject();
                                cloned["schema"] = JsonValue.Create("melronor-twin-binding/1");
                                fallbackTwinJson = FSharpOption<string>.Some(cloned.ToJsonString());
                            }
                            else if (parsed is JsonArray arr)
                            {
                                var wrapper = new JsonObject
                                {
                                    ["schema"] = JsonValue.Create("melronor-twin-binding/1"),
                                    ["instances"] = arr.DeepClone()
                                };
                                fallbackTwinJson = FSharpOption<string>.Some(wrapper.ToJsonString());
                            }
                            else
                            {
                                fallbackTwinJson = null;
                            }
                        }
                        catch (Exception)
                        {
                            fallbackTwinJson = null;
                        }
                    }
                    else
                    {
                        fallbackTwinJson = null;
                    }
                    // A repaired binding gets one more canonicalization attempt. If that attempt
                    // fails, or no repair was possible, the binding is canonicalized with no
                    // binding text at all. An error from that last call is still returned by the
                    // check below.
                    if (fallbackTwinJson != null)
                    {
                        var recanon = TwinBinding.canonicalizeOrDefault(fallbackTwinJson, sdf, ir);
                        if (recanon.Tag != FSharpResult<Tuple<string, string>, Tuple<string, string>>.Tags.Error)
                        {
                            twinCanonResult = FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewOk(recanon.ResultValue);
                        }
                        else
                        {
                            twinCanonResult = TwinBinding.canonicalizeOrDefault(null, sdf, ir);
                        }
                    }
                    else
                    {
                        twinCanonResult = TwinBinding.canonicalizeOrDefault(null, sdf, ir);
                    }
                }
                else if (twinCanon.Tag == FSharpResult<Tuple<string, string>, Tuple<string, string>>.Tags.Error)
                {
                    twinCanonResult = FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewError(twinCanon.ErrorValue);
                }
                else
                {
                    twinCanonResult = FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewOk(twinCanon.ResultValue);
                }
            }
            if (twinCanonResult.Tag == FSharpResult<Tuple<string, string>, Tuple<string, string>>.Tags.Error)
            {
                return FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>>.NewError(twinCanonResult.ErrorValue);
            }
            // Item1 is the canonical binding JSON and Item2 its digest; both go into the packed
            // twin.binding.json entry, the environment and the result.
            var twinBindingDigest = twinCanonResult.ResultValue.Item2;
            var canonicalTwinJson = twinCanonResult.ResultValue.Item1;
            var metadata = CoreEngine.buildEnrichedSdfMetadata(workingSource, sdf, safeScan);
            // Without a verification report, a placeholder is used with status NOT_RUN, zero
            // counts, empty mutant and snapshot lists and the clamped scan period.
            var verify = verifyOpt != null ? verifyOpt.Value : new Melronor.Runtime.VerificationReport("NOT_RUN", null, 0, safeScan, 0, 0, 0.0, FSharpList<Melronor.Runtime.MutantResult>.Empty, FSharpList<Melronor.Runtime.ScanSnapshot>.Empty, FSharpList<Melronor.Runtime.ScanSnapshot>.Empty);
            var projectName = ir.ProjectName ?? "";
            var projectUid = ir.ProjectUid ?? "";
            // A missing or blank profile falls back to the built-in default string. Otherwise
            // surrounding whitespace is trimmed, so "  X/1 " becomes "X/1".
            var targetProfile = targetProfileOpt != null && !string.IsNullOrWhiteSpace(targetProfileOpt.Value) ? targetProfileOpt.Value.Trim() : "LS_XG5000_XGI_USERFB/1";
            if (leanHybridMode)
            {
                // Recomputed from the working binding. It decides whether twin.binding.json is
                // packed and whether the twin JSON and digest are passed on or reported.
                var pairTwinDirDefault = AasType2Model.hasExplicitTwinBinding(workingTwinBinding);
                var materials = new List<Tuple<string, string, byte[]>>();
                // The lean model.ds2 entry and its hash use the same text choice as the full path,
                // so both modes give the same model digest for the same input.
                var leanSourceBytes = utf8NoBom.GetBytes(sourceForHash);
                var leanModelSha256 = "sha256:" + Convert.ToHexString(SHA256.HashData(leanSourceBytes)).ToLowerInvariant();
                materials.Add(Tuple.Create("aasx/files/00_source/model.ds2", "text/plain", leanSourceBytes));
                if (pairTwinDirDefault)
                {
                    materials.Add(Tuple.Create("aasx/files/00_source/twin.binding.json", "application/json", utf8NoBom.GetBytes(canonicalTwinJson)));
                }
                // A non-blank UI session is line-normalized and gets a trailing newline only if it
                // lacked one: "{}" gains one newline, while text already ending in a newline stays
                // unchanged.
                if (uiSessionJsonOpt != null && !string.IsNullOrWhiteSpace(uiSessionJsonOpt.Value))
                {
                    var uiRaw = normalizeLf(uiSessionJsonOpt.Value);
                    var uiNorm = uiRaw.EndsWith("\n", StringComparison.Ordinal) ? uiRaw : uiRaw + "\n";
                    materials.Add(Tuple.Create("aasx/files/00_source/ui-session.json", "application/json", utf8NoBom.GetBytes(uiNorm)));
                }
                materials.Add(Tuple.Create("aasx/ds_aasx_thumbnail_icon.png", "image/png", DsAasxThumbnail.bytes()));
                // Materials are sorted by the name comparer before digesting, so entry order does
                // not depend on the order they were added. The digest/bytes pairs then yield the
                // digests, the part tuples for the lean environment and the entry names.
                var leanDigestPairs = ListModule.Map(
                    CreateEntryDigest.Digester,
                    ListModule.SortWith(CreateNameComparer.NameComparerFactory, SeqModule.ToList(materials)));
                var leanEntryDigests = ListModule.Map(GetDigestFromPair.DigestSelector, leanDigestPairs);
                var leanPartTuples = ListModule.Map(DigestToPartTuple.PartTupleMapper, leanEntryDigests);
                var twinJsonOpt = pairTwinDirDefault ? FSharpOption<string>.Some(canonicalTwinJson) : null;
                var twinDigestOpt = pairTwinDirDefault ? FSharpOption<string>.Some(twinBindingDigest) : null;
                var leanEntryNames = ListModule.Map(GetDigestName.NameSelector, leanEntryDigests);
                // The content types, root relationships, origin and data.json relationships parts
                // are built from the lean entry names. The origin part holds a fixed one-line
                // text.
                var leanContentTypesBytes = utf8NoBom.GetBytes(buildOpcContentTypesXmlForEntries(leanEntryNames));
                var leanRootRelsBytes = utf8NoBom.GetBytes(buildDsRootRelsXml());
                var leanOriginBytes = utf8NoBom.GetBytes("Intentionally empty.\n");
                var leanOriginRelsBytes = utf8NoBom.GetBytes(buildSingleJsonOriginRelsXml());
                var leanDataRelsBytes = utf8NoBom.GetBytes(buildSpecSupplRelsXml(leanEntryNames));
                var canonicalSeal = metadata.Seal.CanonicalDs2Sha256;
                var sealDg = metadata.Seal.SealDigest;
                var langVer = sdf.LanguageVersion;
                // Only with omitHeavyResultFields is the lean archive built here. Otherwise the
                // precomputed pieces go to the other BuildAasxPackage overload at the end of this
                // block.
                if (omitHeavyResultFields)
                {
                    // Builds the lean environment with the verification report, status COMPILED,
                    // artifact count 0 and the sorted part tuples. The returned tuple holds the
                    // primary shell, the other shells, submodels and further submodels. These are
                    // merged into one shell list and one submodel list for data.json.
                    var lean = AasType2Model.buildLeanHybridEnvironment(
                        FSharpOption<SdfDocument>.Some(sdf), ir, verify, null,
                        FSharpOption<string>.Some(leanModelSha256),
                        FSharpOption<string>.Some(canonicalSeal),
                        twinDigestOpt, FSharpOption<string>.Some(sealDg),
                        twinJsonOpt, FSharpOption<string>.Some("COMPILED"),
                        0, FSharpOption<string>.Some(targetProfile), leanPartTuples, true);
                    var aasSdArr = lean.Item4;
                    var smArr = lean.Item3;
                    var lnShell = lean.Item1;
                    var ovSh = lean.Item2;
                    var shellsAll = FSharpList<AasShellDoc>.Cons(lnShell, ovSh);
                    var allSm = Operators.op_Append(smArr, aasSdArr);
                    var leanSpecPart5 = AasType2Model.environmentToIdtaJsonUtf8Bytes(shellsAll, allSm);
                    var leanSubmodelCount = allSm.Length;
                    // The six package parts come first in a fixed order, followed by the material
                    // entries in their sorted order. The deterministic zip writer turns this list
                    // into the archive whose hash becomes the package digest.
                    var leanEntries = Operators.op_Append(
                        FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("[Content_Types].xml", leanContentTypesBytes),
                            FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("_rels/.rels", leanRootRelsBytes),
                            FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("aasx/aasx-origin", leanOriginBytes),
                            FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("aasx/_rels/aasx-origin.rels", leanOriginRelsBytes),
                            FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("aasx/_rels/data.json.rels", leanDataRelsBytes),
                            FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("aasx/data.json", leanSpecPart5),
                            FSharpList<Tuple<string, byte[]>>.Empty)))))),
                        ListModule.Map(ToNameAndBytes.NameBytesMapper, leanDigestPairs));
                    var leanZip = createDeterministicZip(leanEntries);
                    var leanZipSha256 = "sha256:" + Convert.ToHexString(SHA256.HashData(leanZip)).ToLowerInvariant();
                    // The lean result carries the archive, its digests and the entry list. Its
                    // spec, sealed IR, plan, symbols, I/O and HMI texts are empty strings, and its
                    // other shell and submodel lists are empty. The twin digest and JSON are empty
                    // unless a binding was given, and the count is the number of submodels in
                    // data.json.
                    return FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>>.NewOk(
                        Tuple.Create(
                            new AasxBuildResult(
                                leanZip,
                                leanZipSha256,
                                leanModelSha256,
                                canonicalSeal,
                                pairTwinDirDefault ? twinBindingDigest : "",
                                sealDg,
                                projectName,
                                projectUid,
                                langVer,
                                targetProfile,
                                leanEntryDigests,
                                "",
                                "",
                                "",
                                "",
                                "",
                                "",
                                pairTwinDirDefault ? canonicalTwinJson : "",
                                lnShell,
                                FSharpList<AasShellDoc>.Empty,
                                FSharpList<AasSubmodelDoc>.Empty),
                            leanSubmodelCount));
                }
                return BuildAasxPackage(
                    sdf, ir, twinBindingDigest, canonicalTwinJson, verify,
                    projectName, projectUid, targetProfile, pairTwinDirDefault, leanModelSha256,
                    leanDigestPairs, leanEntryDigests, leanPartTuples, twinJsonOpt, twinDigestOpt,
                    leanContentTypesBytes, leanRootRelsBytes, leanOriginBytes, leanOriginRelsBytes, leanDataRelsBytes,
                    canonicalSeal, sealDg, langVer, null);
            }
            // From here the full package is built. The sandbox promotion is computed once and
            // shared by the receipt and the environment.
            var jvSandboxPromo = SandboxPolicy.computeSandboxPromotion(ir, verify);
            string sealedSdfJson;
            // A caller-supplied sealed document is line-normalized and gets one trailing newline
            // if needed. Otherwise one is generated from the working source, sdf and ir.
            if (sealedSdfJsonOpt != null && !string.IsNullOrWhiteSpace(sealedSdfJsonOpt.Value))
            {
                var sealedRaw = normalizeLf(sealedSdfJsonOpt.Value);
                sealedSdfJson = sealedRaw.EndsWith("\n", StringComparison.Ordinal) ? sealedRaw : sealedRaw + "\n";
            }
            else
            {
                sealedSdfJson = buildFallbackSealedSdfJson(workingSource, sdf, ir);
            }
            // The plan tuple gives the JSON text, its digest and an artifact count, and all three
            // are passed on to the environment or the result.
            var execPlanTuple = buildExecPlanV2Json(ir);
            var execPlanJson = execPlanTuple.Item1;
            var execPlanDigest = execPlanTuple.Item2;
            var artifactCount = execPlanTuple.Item3;
            FSharpOption<JsonObject> plcCompileOpt;
            // The compile result is kept only when it has a status field equal to "OK" by ordinal
            // comparison. Any other status, a missing status or an exception leaves plcCompileOpt
            // empty. Each PLC output below then falls back to its own generator.
            try
            {
                var compiled = Melronor.Codegen.PlcProgram.compile(normalizedSource, safeScan);
                if (compiled.ContainsKey("status") && compiled["status"] != null && string.Equals(compiled["status"].GetValue<string>(), "OK"))
                {
                    plcCompileOpt = FSharpOption<JsonObject>.Some(compiled);
                }
                else
                {
                    plcCompileOpt = null;
                }
            }
            catch (Exception)
            {
                plcCompileOpt = null;
            }
            string plcStText;
            // After a successful compile, its st.text value supplies the ST program text.
            if (plcCompileOpt != null)
            {
                plcStText = normalizeLf(plcCompileOpt.Value["st"]["text"].GetValue<string>());
            }
            else
            {
                try
                {
                    plcStText = normalizeLf(Melronor.Codegen.CodegenEngine.generateSt5Zone(ir, "LS_XG5000_XGI_COMPACT/1"));
                }
                catch (Exception ex)
                {
                    // If both compile and the generator fail, a minimal program is written
                    // instead. The sanitized exception message goes into a leading comment, and
                    // the program name comes from makeScopedIdShort with prefix Item and the
                    // project name.
                    var stFallbackFormat = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("(* PLC_ST_EMIT_UNSUPPORTED: %s *)\nPROGRAM %s\nEND_PROGRAM\n"));
                    plcStText = FSharpFunc<string, string>.InvokeFast(stFallbackFormat, SanitizeComment(ex.Message), AasType2Model.makeScopedIdShort("Item", ir.ProjectName));
                }
            }
            string plcopenXmlText;
            if (plcCompileOpt != null)
            {
                plcopenXmlText = normalizeLf(plcCompileOpt.Value["plcopen"]["text"].GetValue<string>());
            }
            else
            {
                try
                {
                    plcopenXmlText = normalizeLf(Melronor.Codegen.CodegenEngine.generatePlcopenXml(ir));
                }
                catch (Exception ex)
                {
                    // The XML fallback is an empty project element preceded by a comment holding
                    // the message, which is passed through both sanitizers because it is embedded
                    // in XML.
                    plcopenXmlText = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<!-- PLCOPEN_EMIT_UNSUPPORTED: %s -->\n<project xmlns=\"http://www.plcopen.org/xml/tc6_0201\" />\n")).Invoke(sanitizeXmlAttr(SanitizeComment(ex.Message)));
                }
            }
            string plcSourceMapText;
            // A compiled source map is pretty-printed, with CRLF turned into LF and one trailing
            // newline. Without one, a skeleton with the source map schema and an empty entries
            // array is packed.
            if (plcCompileOpt != null && plcCompileOpt.Value.ContainsKey("sourceMap") && plcCompileOpt.Value["sourceMap"] != null)
            {
                plcSourceMapText = plcCompileOpt.Value["sourceMap"].ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") + "\n";
            }
            else
            {
                plcSourceMapText = "{\n  \"schema\": \"melronor-plc-source-map/1.0\",\n  \"entries\": []\n}\n";
            }
            // Symbols take the optional compile result, while the I/O binding is built from sdf
            // and ir alone. The receipt takes the final ST text, so it is built only after
            // plcStText is settled by compile or fallback.
            var plcSymbolsText = buildPlcSymbolsJson(ir, plcCompileOpt);
            var ioBindingText = buildIoBindingJsonWithSdf(FSharpOption<SdfDocument>.Some(sdf), ir);
            var xilsProofJson = buildXilsReceiptJson(
                                    normalizedSource, safeScan, metadata, sdf, ir, verify, jvSandboxPromo, plcStText);

            FSharpOption<AasxEngineeringArtifactSet> engArtifactsOpt = null;
            // An engineering artifact provider is consulted only when registered. It receives the
            // BOM-stripped source, the parsed document, IR, profile, scan period and the optional
            // compile result. Its entries are line-normalized and packed alongside the core files.
            if (engineeringArtifactProvider != null)
            {
                var engProvFn = engineeringArtifactProvider.Value;
                engArtifactsOpt = FSharpOption<AasxEngineeringArtifactSet>.Some(
                    engProvFn.Invoke(new AasxEngineeringArtifactRequest(noBom, sdf, ir, targetProfile, safeScan, plcCompileOpt)));
            }

            var additionalProofParsed = engArtifactsOpt != null
                ? ListModule.Map(NormalizeLineEndingsTuple.LineEndingNormalizer, engArtifactsOpt.Value.entries)
                : FSharpList<Tuple<string, string, string, string>>.Empty;

            // The status is the provider id when that id is non-blank, REGISTERED for a provider
            // without an id, and NOT_REGISTERED when no provider is registered. It appears in the
            // default HMI tags file and in the manifest.
            var epuArtifactProviderStatus = engArtifactsOpt != null && !string.IsNullOrWhiteSpace(engArtifactsOpt.Value.providerId)
                ? engArtifactsOpt.Value.providerId
                : (engArtifactsOpt != null ? "REGISTERED" : "NOT_REGISTERED");

            // If a provider entry matches the HMI tags check, its text becomes hmiTagsJson and no
            // default file is added, because that entry is already packed among the provider
            // entries. Otherwise a default file is generated with zero direct output write tags
            // and an empty tag list. It is pretty-printed with relaxed escaping, LF line ends and
            // a trailing newline.
            var hmiTagsMatch = ListModule.TryFind(IsHmiTagsJson.HmiTagsCheck, additionalProofParsed);
            var providedHmiTagsOpt = hmiTagsMatch != null ? FSharpOption<string>.Some(hmiTagsMatch.Value.Item3) : null;
            string hmiTagsJson;
            if (providedHmiTagsOpt == null)
            {
                var hmiTagsObj = new JsonObject
                {
                    ["schema"] = "melronor-hmi-tags/1.0",
                    ["regionContract"] = "PLC-HMI-REGION-1",
                    ["status"] = epuArtifactProviderStatus,
                    ["projectName"] = ir.ProjectName,
                    ["projectUid"] = ir.ProjectUid,
                    ["directPhysicalOutputWriteTags"] = 0,
                    ["tags"] = new JsonArray()
                };
                var hmiTagsOpts = new JsonSerializerOptions
                {
                    WriteIndented = true,
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                hmiTagsJson = hmiTagsObj.ToJsonString(hmiTagsOpts).Replace("\r\n", "\n") + "\n";
            }
            else
            {
                hmiTagsJson = providedHmiTagsOpt.Value;
            }
            // Each typed file is a (path, content type, text, submodel binding) tuple. The fourth
            // item later groups files under their submodels.
            var s_typedFiles_list = new List<Tuple<string, string, string, string>>();
            s_typedFiles_list.AddRange(additionalProofParsed);
            if (providedHmiTagsOpt == null)
            {
                s_typedFiles_list.Add(Tuple.Create("aasx/files/03_hmi_scada/hmi-tags.json", "application/json", hmiTagsJson, "OpcUaAndIoBinding"));
            }
            // The full path files ui-session.json under the Nameplate binding, after the same
            // trailing newline rule as in lean mode.
            if (uiSessionJsonOpt != null && !string.IsNullOrWhiteSpace(uiSessionJsonOpt.Value))
            {
                var s_collect_ui_raw = normalizeLf(uiSessionJsonOpt.Value);
                var s_collect_ui = s_collect_ui_raw.EndsWith("\n", StringComparison.Ordinal) ? s_collect_ui_raw : s_collect_ui_raw + "\n";
                s_typedFiles_list.Add(Tuple.Create("aasx/files/00_source/ui-session.json", "application/json", s_collect_ui, "Nameplate"));
            }
            // The model digest is the SHA-256 of sourceForHash as UTF-8 without a mark, written as
            // "sha256:" plus 64 lowercase hex digits. The same text is packed as model.ds2, so the
            // digest matches the packed file.
            var s_ds2_raw = utf8NoBom.GetBytes(sourceForHash);
            var s_model_sha256 = "sha256:" + Convert.ToHexString(SHA256.HashData(s_ds2_raw)).ToLowerInvariant();
            // These ten core files are packed in every full build, twin.binding.json included
            // whether or not a binding was passed in.
            var s_core_types = new List<Tuple<string, string, string, string>>
            {
                Tuple.Create("aasx/files/00_source/model.ds2", "text/plain", sourceForHash, "Nameplate"),
                Tuple.Create("aasx/files/00_source/twin.binding.json", "application/json", canonicalTwinJson, "Spatial3DAndKinematics"),
                Tuple.Create("aasx/files/01_runtime_ir/sealed_sdf.json", "application/json", sealedSdfJson, "SequenceControlData"),
                Tuple.Create("aasx/files/01_runtime_ir/exec_plan_v2.json", "application/json", execPlanJson, "SequenceControlData"),
                Tuple.Create("aasx/files/01_runtime_ir/plc-symbols.json", "application/json", plcSymbolsText, "SequenceControlData"),
                Tuple.Create("aasx/files/01_runtime_ir/source-map.json", "application/json", plcSourceMapText, "SequenceControlData"),
                Tuple.Create("aasx/files/02_plc_bundle/PROGRAM.st", "text/plain", plcStText, "EngineeringDocuments"),
                Tuple.Create("aasx/files/02_plc_bundle/PROGRAM.xml", "application/xml", plcopenXmlText, "EngineeringDocuments"),
                Tuple.Create("aasx/files/02_plc_bundle/io-binding.json", "application/json", ioBindingText, "OpcUaAndIoBinding"),
                Tuple.Create("aasx/files/04_proofs_and_docs/xils_receipt.json", "application/json", xilsProofJson, "AutonomousType3Contract")
            };
            // Core and typed files are merged, sorted by part name and digested into (digest,
            // bytes) pairs. The thumbnail is digested by hand with an empty submodel binding. All
            // pairs are then sorted again with the digest comparer so the thumbnail takes its
            // place in order.
            var s_body_typed = Operators.op_Append(
                SeqModule.ToList(s_core_types),
                SeqModule.ToList(s_typedFiles_list));
            var s_typed_sorted = ListModule.SortWith(CreatePartNameComparer.PartComparerFactory, s_body_typed);
            var s_digest_pairs = ListModule.Map(CreateTextEntryDigest.TextDigester, s_typed_sorted);
            var s_core_thumbnail = DsAasxThumbnail.bytes();
            var s_itm_thumb = new AasxEntryDigest("aasx/ds_aasx_thumbnail_icon.png", "image/png", s_core_thumbnail.Length, "sha256:" + Convert.ToHexString(SHA256.HashData(s_core_thumbnail)).ToLowerInvariant(), "");
            var s_all_pairs = ListModule.SortWith(
                CreateDigestComparer.DigestComparerFactory,
                FSharpList<Tuple<AasxEntryDigest, byte[]>>.Cons(Tuple.Create(s_itm_thumb, s_core_thumbnail), s_digest_pairs));
            // The manifest's own size and hash are unknown until it is serialized. So an entry
            // with 0 bytes and an empty hash takes its place while files are grouped by submodel
            // binding, and the entry with real values is built afterwards.
            var s_pkg_item6 = new AasxEntryDigest("aasx/files/04_proofs_and_docs/package_manifest.json", "application/json", 0, "", "EngineeringDocuments");
            var postManifestEntries = ListModule.SortWith(
                                CompareDigestNames.DigestNameComparer,
                                FSharpList<AasxEntryDigest>.Cons(
                                        s_pkg_item6,
                                        ListModule.Map(ExtractDigest.DigestSelectorAlt, s_all_pairs)));
            // Entries passing the secondary key check are grouped by that key and turned into a
            // map that the environment uses to attach files to submodels. The manifest entry is
            // included so it is filed under EngineeringDocuments.
            var submodelFileGroups = MapModule.OfList(
                ListModule.Map(
                    MapDigestGroups.GroupMapper,
                    ListModule.GroupBy(
                        GetDigestSecondaryKey.SecondaryKeySelector,
                        ListModule.Filter(HasDigestSecondaryKey.SecondaryKeyCheck, postManifestEntries))));
            // As in lean mode, Item1 to Item4 are the primary shell, other shells, submodels and
            // further submodels. All of them go into data.json, whose bytes are hashed into the
            // manifest.
            var type2Env = AasType2Model.buildType2Environment(
                FSharpOption<SdfDocument>.Some(sdf), ir, verify, jvSandboxPromo,
                FSharpOption<string>.Some(s_model_sha256),
                FSharpOption<string>.Some(metadata.Seal.CanonicalDs2Sha256),
                FSharpOption<string>.Some(twinBindingDigest),
                FSharpOption<string>.Some(metadata.Seal.SealDigest),
                FSharpOption<string>.Some(canonicalTwinJson), FSharpOption<string>.Some(execPlanDigest),
                artifactCount, FSharpOption<string>.Some(targetProfile), submodelFileGroups);
            var aasSubmodelArr = type2Env.Item4;
            var submodelArr = type2Env.Item3;
            var primaryShell = type2Env.Item1;
            var otherShells = type2Env.Item2;
            var allShells = FSharpList<AasShellDoc>.Cons(primaryShell, otherShells);
            var allSubmodels = Operators.op_Append(submodelArr, aasSubmodelArr);
            var specPart5Bytes = AasType2Model.environmentToIdtaJsonUtf8Bytes(allShells, allSubmodels);
            // With omitHeavyResultFields the spec text is not decoded into the result, though its
            // bytes are still packed as data.json.
            var specJsonText = omitHeavyResultFields ? "" : utf8NoBom.GetString(specPart5Bytes);
            var manifestObj = new JsonObject
            {
                ["schema"] = "melronor-aasx-manifest/1.0",
                ["standard"] = "IDTA-01005-Part5-AASX + IDTA-01001-3-0",
                ["packageProfile"] = "IDTA-01005-3-0-SEALED-FULL",
                ["readOnly"] = true
            };
            // documentName is written only when non-blank, and then trimmed.
            if (documentNameOpt != null && !string.IsNullOrWhiteSpace(documentNameOpt.Value))
            {
                manifestObj["documentName"] = documentNameOpt.Value.Trim();
            }
            manifestObj["projectName"] = ir.ProjectName;
            manifestObj["projectUid"] = ir.ProjectUid;
            manifestObj["languageVersion"] = sdf.LanguageVersion;
            manifestObj["targetProfile"] = targetProfile;
            manifestObj["sourceSha256"] = metadata.Seal.SourceSha256;
            manifestObj["normalizedSourceSha256"] = metadata.Seal.NormalizedSourceSha256;
            manifestObj["modelDs2Sha256"] = s_model_sha256;
            manifestObj["canonicalDs2Sha256"] = metadata.Seal.CanonicalDs2Sha256;
            manifestObj["twinBindingSha256"] = twinBindingDigest;
            manifestObj["sealDigest"] = metadata.Seal.SealDigest;
            manifestObj["specJsonSha256"] = "sha256:" + Convert.ToHexString(SHA256.HashData(specPart5Bytes)).ToLowerInvariant();
            manifestObj["engineeringArtifactProvider"] = epuArtifactProviderStatus;
            // The bundle is PARTIAL only when a provider was registered and none of the packed
            // file pairs passes the project XML check. With no provider registered it is always
            // READY.
            var hasQuarantine = engArtifactsOpt != null && !ListModule.Exists(IsLsXgProjectXml.LsXgProjectCheck, s_all_pairs);
            manifestObj["bundleStatus"] = hasQuarantine ? "PARTIAL" : "READY";
            if (hasQuarantine)
            {
                manifestObj["legacyXg5000Status"] = "SKIPPED_UNSUPPORTED_CLOSED_PROFILE";
            }
            // The loop walks the F# list node by node. A node with a non-null tail is non-empty,
            // so every element including the last is visited, and the walk stops at the empty
            // list, whose tail is null. The array lists each sorted file with a leading slash on
            // its path, but not the manifest itself, data.json or the package parts.
            var filesArr = new JsonArray();
            var remainingPairs = s_all_pairs;
            var nextPairs = remainingPairs.TailOrNull;
            while (nextPairs != null)
            {
                var currentPair = remainingPairs.HeadOrDefault;
                var art = currentPair.Item1;
                var fileEntry = new JsonObject
                {
                    ["path"] = "/" + art.path,
                    ["contentType"] = art.contentType,
                    ["bytes"] = art.bytes,
                    ["sha256"] = art.sha256,
                    ["submodelBinding"] = art.submodelBinding
                };
                filesArr.Add(fileEntry);
                remainingPairs = nextPairs;
                nextPairs = remainingPairs.TailOrNull;
            }
            manifestObj["files"] = filesArr;
            // Serialized with the shared indented options, with CRLF converted to LF and one
            // trailing newline, so the manifest bytes and hash use LF line ends throughout.
            var manifestJsonText = manifestObj.ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") + "\n";
            var manifestJsonBytes = utf8NoBom.GetBytes(manifestJsonText);
            // The manifest entry is rebuilt with its real byte length and SHA-256, then sorted
            // into the final list together with all other file pairs.
            var s_pkg_item6_fixed = new AasxEntryDigest(
                                "aasx/files/04_proofs_and_docs/package_manifest.json",
                                "application/json",
                                manifestJsonBytes.Length,
                                "sha256:" + Convert.ToHexString(SHA256.HashData(manifestJsonBytes)).ToLowerInvariant(),
                                "EngineeringDocuments");
            var sv_final_check = ListModule.SortWith(
                                CreateDigestNameComparer.DigestNameComparerFactory,
                                FSharpList<Tuple<AasxEntryDigest, byte[]>>.Cons(
                                        new Tuple<AasxEntryDigest, byte[]>(
                                                s_pkg_item6_fixed, manifestJsonBytes),
                                        s_all_pairs));
            var finalEntries = ListModule.Map(GetDigestItem.DigestSelectorSecond, sv_final_check);
            var finalPaths = ListModule.Map(GetDigestPartName.DigestNameSelector, finalEntries);
            var contentTypesXmlBytes = utf8NoBom.GetBytes(
                buildOpcContentTypesXmlForEntries(FSharpList<string>.Cons("aasx/data.json", finalPaths)));
            var relsRootBytes = utf8NoBom.GetBytes(buildDsRootRelsXml());
            var originTextBytes = utf8NoBom.GetBytes("Intentionally empty.\n");
            var originRelsBytes = utf8NoBom.GetBytes(buildSingleJsonOriginRelsXml());
            var dataRelsBytes = utf8NoBom.GetBytes(buildSpecSupplRelsXml(finalPaths));
            // The archive order is the six fixed package parts first, then the sorted file entries
            // with the manifest among them.
            var zipEntries = Operators.op_Append(
                            FSharpList<Tuple<string, byte[]>>.Cons(
                                        Tuple.Create("[Content_Types].xml", contentTypesXmlBytes),
                                        FSharpList<Tuple<string, byte[]>>.Cons(
                                                Tuple.Create("_rels/.rels", relsRootBytes),
                                                FSharpList<Tuple<string, byte[]>>.Cons(
                                                        Tuple.Create("aasx/aasx-origin", originTextBytes),
                                                        FSharpList<Tuple<string, byte[]>>.Cons(
                                                                Tuple.Create("aasx/_rels/aasx-origin.rels", originRelsBytes),
                                                                FSharpList<Tuple<string, byte[]>>.Cons(
                                                                        Tuple.Create("aasx/_rels/data.json.rels", dataRelsBytes),
                                                                        FSharpList<Tuple<string, byte[]>>.Cons(
                                                                                Tuple.Create("aasx/data.json", specPart5Bytes),
                                                                                FSharpList<Tuple<string, byte[]>>.Empty)))))),
                            ListModule.Map(ToNameAndBytesThird.NameBytesMapperThird, sv_final_check));
            var zipBytes = createDeterministicZip(zipEntries);
            var zipSha256 = "sha256:" + Convert.ToHexString(SHA256.HashData(zipBytes)).ToLowerInvariant();
            // The count returned with the result is the number of submodels in data.json, even
            // when omitHeavyResultFields empties the submodel list in the result. The primary
            // shell is returned in both cases.
            return FSharpResult<Tuple<AasxBuildResult, int>, Tuple<string, string>>.NewOk(
                                                   Tuple.Create(
                                                               new AasxBuildResult(
                                                                           zipBytes,
                                                                           zipSha256,
                                                                           s_model_sha256,
                                                                           metadata.Seal.CanonicalDs2Sha256,
                                                                           twinBindingDigest,
                                                                           metadata.Seal.SealDigest,
                                                                           projectName,
                                                                           projectUid,
                                                                           sdf.LanguageVersion,
                                                                           targetProfile,
                                                                           finalEntries,
                                                                           specJsonText,
                                                                           sealedSdfJson,
                                                                           execPlanJson,
                                                                           plcSymbolsText,
                                                                           ioBindingText,
                                                                           hmiTagsJson,
                                                                           canonicalTwinJson,
                                                                           primaryShell,
                                                                           omitHeavyResultFields ? FSharpList<AasShellDoc>.Empty : otherShells,
                                                                           omitHeavyResultFields ? FSharpList<AasSubmodelDoc>.Empty : allSubmodels),
                                                               allSubmodels.Length));
        }
    }
}
