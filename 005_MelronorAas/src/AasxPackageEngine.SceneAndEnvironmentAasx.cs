/*
 * Builds, modifies and reads AASX packages, which are ZIP archives holding an AAS environment in
 * aasx/data.json. A scene request runs from buildLib3dFactorySceneAasx to BuildSceneAasxFromObject
 * and then to BuildSceneAasxWithDsl. That last step binds each equipment entry to a DSL system,
 * compiles a base package, then adds at most one GLB-backed 3D submodel per system.
 * overlayEnvironmentOnAasx lets a caller edit data.json and repackages it, and
 * buildPureEnvironmentAasxBytes writes a new package from shells and submodels.
 * inspectDppProductAasx checks the required entries and extracts the environment; the builders
 * return bytes with a lowercase "sha256:" hex digest, and failures come back as (code, message)
 * tuples.
 */
using Melronor.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FSharpListModule = Microsoft.FSharp.Collections.ListModule;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Makes two passes: the first turns scene equipment into binding-extension JSON and
        /// records which system each item is bound to; the second injects a 3D submodel into the
        /// compiled package for each system that has GLB data.
        /// </summary>
        internal static FSharpResult<Tuple<byte[], string>, Tuple<string, string>> BuildSceneAasxWithDsl(
    Microsoft.FSharp.Collections.FSharpMap<string, byte[]> glbByAssetId,
    JsonObject sceneObj,
    string sceneId,
    string ds2Source,
    Microsoft.FSharp.Core.Unit unitVar)
        {
            // Only the parsed root document (Item1) is used; it supplies both the active-system
            // names and the declared system list.
            var parsedAnalysis = CoreEngine.parseAndAnalyzeDs2(ds2Source);
            var rootDoc = parsedAnalysis.Item1;
            var validSystems = SetModule.OfSeq<string>(rootDoc.Project.ActiveSystems);
            // Keeps the declaration order of Project.Systems but drops systems that are not
            // active, so equipment index N binds to the N-th active system.
            var systemNames = FSharpListModule.Map<SystemDecl, string>(
                FSharpFunc<SystemDecl, string>.FromConverter(sys => sys.Name),
                FSharpListModule.Filter<SystemDecl>(FSharpFunc<SystemDecl, bool>.FromConverter(sys => validSystems.Contains(sys.Name)), rootDoc.Project.Systems)
            );

            // A missing, null or non-array "equipment" value gives an empty array, so the package
            // is still built, just with no instances.
            JsonArray equipmentNodes = (sceneObj.ContainsKey("equipment") && sceneObj["equipment"] != null && sceneObj["equipment"] is JsonArray eqArr) ? eqArr : new JsonArray();

            var jsonRoot = new JsonObject();
            jsonRoot["schema"] = "melronor-twin-binding/1.1";
            jsonRoot["coordinateProfile"] = "lib3d-world/1";

            var allInstancesArray = new JsonArray();
            // Holds (system, assetId, label) triples in equipment order for the injection pass
            // below.
            var initialToRootPairs = new List<Tuple<string, string, string>>();

            // idx goes up for every node, even null or non-object ones, so generated ids and
            // system binding follow the original array position: for [null, {..}] the second entry
            // gets "eq_2" and systemNames[1].
            int idx = 0;
            foreach (var node in equipmentNodes)
            {
                if (node != null && node is JsonObject eqObj)
                {
                    // GetValue<string> throws on a non-string value, and that exception reaches
                    // buildLib3dFactorySceneAasx, which reports it as AAS-E500.
                    string instId = (eqObj.ContainsKey("instanceId") && eqObj["instanceId"] != null) ? eqObj["instanceId"].GetValue<string>() : $"eq_{idx + 1}";
                    string instAssetId = (eqObj.ContainsKey("assetId") && eqObj["assetId"] != null) ? eqObj["assetId"].GetValue<string>() : "equipment";
                    string instLabel = (eqObj.ContainsKey("label") && eqObj["label"] != null) ? eqObj["label"].GetValue<string>() : instAssetId;

                    // Map equipment index directly to the corresponding system (clamped/safe access)
                    string boundSysName = idx < systemNames.Length ? systemNames[idx]
                                          : (rootDoc.Project.Systems.TailOrNull != null) ? rootDoc.Project.Systems[Math.Min(idx, rootDoc.Project.Systems.Length - 1)].Name
                                          : "Main";

                    // Fallback trace: with 2 active systems and idx 3, five declared systems give
                    // Systems[3].Name (active or not), one declared system gives Systems[0].Name,
                    // and an empty list gives "Main".
                    initialToRootPairs.Add(new Tuple<string, string, string>(boundSysName, instAssetId, instLabel));

                    var instObj = new JsonObject();
                    instObj["instanceId"] = instId;
                    instObj["boundSystem"] = boundSysName;
                    instObj["assetTypeId"] = instAssetId;
                    // DeepClone is needed because a JsonNode can have only one parent; adding the
                    // scene's own node to instObj would throw.
                    if (eqObj.ContainsKey("position") && eqObj["position"] != null) instObj["position"] = eqObj["position"].DeepClone();
                    if (eqObj.ContainsKey("rotationY") && eqObj["rotationY"] != null) instObj["rotationY"] = eqObj["rotationY"].DeepClone();
                    if (eqObj.ContainsKey("bounds") && eqObj["bounds"] != null) instObj["bounds"] = eqObj["bounds"].DeepClone();

                    allInstancesArray.Add(instObj);
                }
                idx++;
            }

            jsonRoot["instances"] = allInstancesArray;

            // The serialized instances document is handed to the package compiler as extension
            // JSON text.
            var extJsonText = jsonRoot.ToJsonString(null);
            string outFileName = $"{sceneId}.aasx";

            // Compiles the DSL into the base package named "<sceneId>.aasx"; its AasxBytes become
            // the working copy that later injections replace.
            var compileRes = buildStudioSavePackageWithSdf(
                ds2Source,
                FSharpOption<string>.Some(outFileName),
                FSharpOption<string>.Some(extJsonText),
                null,
                null,
                100,
                null);

            byte[] workingBytes = compileRes.AasxBytes;
            // Ordinal set of systems already handled: only the first equipment entry bound to a
            // system is looked at, and if that entry has no GLB, the system gets no 3D model.
            var finalizedSubmodels = new HashSet<string>(StringComparer.Ordinal);

            foreach (var pair in initialToRootPairs)
            {
                // Item3 (the label) is stored as assetTypeId and Item2 (the asset id) as
                // instAsset.
                string sName = pair.Item1;
                string assetTypeId = pair.Item3;
                string instAsset = pair.Item2;

                if (finalizedSubmodels.Add(sName))
                {
                    // GLB lookup is by asset id; a missing, null or zero-length entry skips the
                    // injection for this system.
                    FSharpOption<byte[]> glbOpt = MapModule.TryFind<string, byte[]>(instAsset, glbByAssetId);
                    if (glbOpt != null && glbOpt is FSharpOption<byte[]> someGlb && someGlb.Value != null && someGlb.Value.Length > 0)
                    {
                        // For asset "robot" the archive entry is "aasx/files/3d/robot.glb"; the
                        // submodel references the same path with a leading slash.
                        string fileName = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("aasx/files/3d/%s.glb")).Invoke(instAsset);
                        // Kind text is "label (assetId)", for example "Robot A (robot)"; a blank
                        // label falls back to the bare asset id.
                        string assetKindText = string.IsNullOrWhiteSpace(assetTypeId) ? instAsset : FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s (%s)")), assetTypeId, instAsset);

                        var submodelJson = buildPureModels3dSubmodelJson(
                            sName,
                            null,
                            "/" + fileName,
                            FSharpOption<string>.Some("model/gltf-binary"),
                            FSharpOption<string>.Some("GLB"),
                            FSharpOption<string>.Some(assetKindText));

                        // Adds the submodel JSON and the GLB file to the named system in the
                        // current working bytes, giving a new package each time.
                        var injectRes = addSubmodelToSystemInAasx(
                            workingBytes,
                            sName,
                            submodelJson,
                            FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>(fileName, someGlb.Value), FSharpList<Tuple<string, byte[]>>.Empty));

                        // Tag 0 is the Ok case; on an error the previous bytes are kept, so that
                        // model is left out and the build still succeeds.
                        if (injectRes.Tag == 0) workingBytes = injectRes.ResultValue;
                    }
                }
            }

            byte[] finalFileBytes = workingBytes;
            // The digest is computed over the final bytes after all injections.
            return FSharpResult<Tuple<byte[], string>, Tuple<string, string>>.NewOk(
                new Tuple<byte[], string>(finalFileBytes, "sha256:" + Convert.ToHexString(SHA256.HashData(finalFileBytes)).ToLowerInvariant()));
        }

        internal static FSharpResult<Tuple<byte[], string>, Tuple<string, string>> BuildSceneAasxFromObject(
    Microsoft.FSharp.Collections.FSharpMap<string, byte[]> glbByAssetId,
    JsonObject sceneObj,
    Microsoft.FSharp.Core.Unit unitVar)
        {
            // A present "id" is trimmed; a non-string id throws, and a missing or null one gives
            // "factory-scene".
            string sceneId = (sceneObj.ContainsKey("id") && sceneObj["id"] != null) ? sceneObj["id"].GetValue<string>().Trim() : "factory-scene";
            // Reads dsl.ds2Source only when "dsl" is an object, and passes it through normalizeLf;
            // any other shape gives an empty string.
            string normalizedDs2Source = (sceneObj.ContainsKey("dsl") && sceneObj["dsl"] != null && sceneObj["dsl"] is JsonObject dslObj && dslObj.ContainsKey("ds2Source") && dslObj["ds2Source"] != null) ? normalizeLf(dslObj["ds2Source"].GetValue<string>()) : "";
            // Whitespace-only source is rejected here too, before any parsing or compiling.
            if (string.IsNullOrWhiteSpace(normalizedDs2Source))
                return FSharpResult<Tuple<byte[], string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_EMPTY_DSL_SOURCE", "Factory scene is missing dsl.ds2Source."));

            return BuildSceneAasxWithDsl(glbByAssetId, sceneObj, sceneId, normalizedDs2Source, null);
        }

        // ---------------- Section 1: Authoring Factory Scene Compiler ----------------
        public static FSharpResult<Tuple<byte[], string>, Tuple<string, string>> buildLib3dFactorySceneAasx(
    string sceneJsonText,
    Microsoft.FSharp.Collections.FSharpMap<string, byte[]> glbByAssetId)
        {
            try
            {
                // Malformed text makes JsonNode.Parse throw, which the catch below handles; the
                // literal "null" or an array fails the JsonObject test and gives AAS-E422.
                var rootNode = JsonNode.Parse(sceneJsonText);
                if (rootNode is not JsonObject sceneObj)
                    return FSharpResult<Tuple<byte[], string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_FACTORY_SCENE", "Invalid factory scene JSON."));

                return BuildSceneAasxFromObject(glbByAssetId, sceneObj, null);
            }
            catch (Exception ex)
            {
                // Every exception from parsing, DSL analysis or packaging ends up here with its
                // message as the error text.
                return FSharpResult<Tuple<byte[], string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E500_FACTORY_AASX_ERROR", ex.Message));
            }
        }

        // ---------------- Section 2: Pure AASX Environment Overlay Injection ----------------

        public static FSharpResult<Tuple<byte[], string>, Tuple<string, string>> overlayEnvironmentOnAasx(
    byte[] baseAasxBytes,
    FSharpFunc<JsonObject, Unit> mutateEnv)
        {
            // Archive-reading errors are passed on unchanged.
            var zipRes = readBoundedZipEntries(baseAasxBytes);
            if (zipRes.Tag != 0) return FSharpResult<Tuple<byte[], string>, Tuple<string, string>>.NewError(zipRes.ErrorValue);

            var entries = zipRes.ResultValue;
            var dataJsonOpt = MapModule.TryFind<string, byte[]>("aasx/data.json", entries);
            // A missing entry and an unparsable data.json both end in the same AAS-E400 error.
            var envDataOpt = dataJsonOpt == null ? null : parseSafeJsonObj(dataJsonOpt.Value);
            if (envDataOpt == null) return FSharpResult<Tuple<byte[], string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E400_MISSING_DATA_JSON", "Base AASX package is missing aasx/data.json"));

            var envDataObjSafe = envDataOpt.Value;
            // The mutator returns Unit, so it must edit the object in place; exceptions it throws
            // are not caught here.
            mutateEnv.Invoke(envDataObjSafe);

            // Repackages the original entries with the edited environment and adds no extra files.
            var outBytes = finalizeModifiedAasxWorkingFiles(entries, envDataObjSafe, FSharpList<Tuple<string, byte[]>>.Empty);
            return FSharpResult<Tuple<byte[], string>, Tuple<string, string>>.NewOk(
                new Tuple<byte[], string>(outBytes, "sha256:" + Convert.ToHexString(SHA256.HashData(outBytes)).ToLowerInvariant()));
        }

        // ---------------- Section 3: Pure AASX Generator / Materializer ----------------

        public static byte[] defaultThumbnailPngBytes()
        {
            return DsAasxThumbnail.bytes();
        }

        public static Tuple<byte[], string> buildPureEnvironmentAasxBytes(
    FSharpList<AasShellDoc> shells,
    FSharpList<AasSubmodelDoc> submodels)
        {
            var dataJson = AasType2Model.environmentToIdtaJson(shells, submodels);
            // hasShell decides the thumbnail entry, the thumbnail relationship and which root
            // relationship XML is used.
            bool hasShell = FSharpListModule.Exists<AasShellDoc>(ShellExistsPredicate.Instance, shells);

            // The thumbnail path is listed only when there is a shell, so content types and
            // data.json relationships never refer to a file that is not written.
            FSharpList<string> onDemandSources = hasShell
                ? FSharpList<string>.Cons("aasx/ds_aasx_thumbnail_icon.png", FSharpList<string>.Empty)
                : FSharpList<string>.Empty;
            var dataRelsXml = utf8NoBom.GetBytes(buildSpecSupplRelsXml(onDemandSources));

            var rawOpcEntries = new List<Tuple<string, byte[]>>();
            rawOpcEntries.Add(new Tuple<string, byte[]>("[Content_Types].xml", utf8NoBom.GetBytes(buildOpcContentTypesXmlForEntries(onDemandSources))));
            rawOpcEntries.Add(new Tuple<string, byte[]>("_rels/.rels", utf8NoBom.GetBytes(hasShell ? buildDsRootRelsXml() : buildRootRelsXml())));
            rawOpcEntries.Add(new Tuple<string, byte[]>("aasx/aasx-origin", utf8NoBom.GetBytes("Intentionally empty.\n")));
            rawOpcEntries.Add(new Tuple<string, byte[]>("aasx/_rels/aasx-origin.rels", utf8NoBom.GetBytes(buildSingleJsonOriginRelsXml())));
            rawOpcEntries.Add(new Tuple<string, byte[]>("aasx/_rels/data.json.rels", dataRelsXml));
            if (hasShell) rawOpcEntries.Add(new Tuple<string, byte[]>("aasx/ds_aasx_thumbnail_icon.png", DsAasxThumbnail.bytes()));
            // data.json is added last; entries go to createDeterministicZip in the order of this
            // list.
            rawOpcEntries.Add(new Tuple<string, byte[]>("aasx/data.json", utf8NoBom.GetBytes(dataJson)));

            var cleanOpcEntries = FSharpListModule.OfSeq<Tuple<string, byte[]>>(rawOpcEntries);
            var zipBytes = createDeterministicZip(cleanOpcEntries);

            return new Tuple<byte[], string>(
                zipBytes,
                "sha256:" + Convert.ToHexString(SHA256.HashData(zipBytes)).ToLowerInvariant());
        }

        // ---------------- Section 4: Pure AASX Package Inspector ----------------

        public static FSharpResult<Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, string>, Tuple<string, string>> inspectDppProductAasx(byte[] dppAasxBytes)
        {
            // The same bounded reader as the overlay path is used, and its error is passed on as
            // is.
            var zipRes = readBoundedZipEntries(dppAasxBytes);
            if (zipRes.Tag != 0) return FSharpResult<Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, string>, Tuple<string, string>>.NewError(zipRes.ErrorValue);

            var entries = zipRes.ResultValue;
            // Five OPC entries must all exist before the environment is read.
            var required = FSharpList<string>.Cons("[Content_Types].xml", FSharpList<string>.Cons("_rels/.rels", FSharpList<string>.Cons("aasx/aasx-origin", FSharpList<string>.Cons("aasx/_rels/aasx-origin.rels", FSharpList<string>.Cons("aasx/data.json", FSharpList<string>.Empty)))));

            // TryFind reports the first missing entry in list order: if both "_rels/.rels" and
            // "aasx/data.json" are absent, the message names "_rels/.rels".
            var missing = FSharpListModule.TryFind<string>(FSharpFunc<string, bool>.FromConverter(c => !entries.ContainsKey(c)), required);
            if (missing != null)
            {
                return FSharpResult<Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, string>, Tuple<string, string>>.NewError(
                    new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("DPP AASX package is missing required OPC entry '%s'.")).Invoke(missing.Value)));
            }

            var dataJsonOpt = MapModule.TryFind<string, byte[]>("aasx/data.json", entries);
            var envDataOpt = dataJsonOpt == null ? null : parseSafeJsonObj(dataJsonOpt.Value);
            if (envDataOpt == null) return FSharpResult<Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "DPP AASX package does not contain a valid IDTA v3.0 Environment (aasx/data.json)."));

            var envDataObj = envDataOpt.Value;
            // A top-level "$schema" key makes the package count as tampered, even when the rest of
            // the environment is valid.
            if (envDataObj.ContainsKey("$schema")) return FSharpResult<Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "IDTA v3.0 Environment in aasx/data.json must not contain non-metamodel property '$schema'."));

            // The extractor's result, whether Ok or Error, is returned unchanged.
            return extractNativeEnvironmentElements(envDataObj, null);
        }

        /// <summary>
        /// Returns the text only for a JsonValue holding a string; numbers, booleans, objects,
        /// arrays and null give "".
        /// </summary>
        internal static string GetStringValueOrEmpty(JsonNode node)
        {
            if (node is JsonValue jv && jv.TryGetValue<string>(out var s)) return s;
            return "";
        }

        /// <summary>
        /// Both sides pass through AasType2Model.stripShaPrefix; the actual value must then be 64
        /// characters long (a SHA-256 hex digest) and equal the expected one ignoring case, so
        /// "sha256:ABC…" matches "abc…", and an empty actual never matches.
        /// </summary>
        internal static bool ShaDigestsMatch(string actualWithOrWithoutPrefix, string expectedRaw)
        {
            var actual = AasType2Model.stripShaPrefix(actualWithOrWithoutPrefix);
            var expected = AasType2Model.stripShaPrefix(expectedRaw);
            return actual.Length == 64 && actual.Equals(expected, StringComparison.OrdinalIgnoreCase);
        }
    }
}
