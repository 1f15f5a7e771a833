/*
 * Builds an equipment AASX package from an asset id, label, category, optional DS2 source,
 * optional metadata JSON, optional GLB model and, in the thumbnail variant, an optional PNG.
 * buildLib3dEquipmentAasx derives a safe idShort, gets or generates DS2 source, picks the system
 * to bind, writes a twin-binding JSON, and saves a studio package. If a GLB is given, it then adds
 * a 3D-models submodel plus files. Last, it reopens the zip, stamps shell and submodel metadata
 * into aasx/data.json and returns the bytes, a "sha256:" hash and the DS2 source. Errors travel as
 * FSharpResult Error values holding a code and a message.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    /// <summary>
    /// Reads manufacturerData.manufacturer and manufacturerData.model from metadata JSON as trimmed
    /// options; blank strings become None. Any exception returns (None, None) for both fields, not
    /// just one. This includes malformed JSON and a non-string value, where GetValue&lt;string&gt;
    /// throws. For example, a numeric model with a valid manufacturer still yields (None, None).
    /// </summary>
    internal static global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>> ParseManufacturerData(string metaTxt, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        try
        {
            JsonNode rootNode0 = JsonNode.Parse(metaTxt);
            if (rootNode0 is JsonObject rootNode)
            {
                // The root must be an object and manufacturerData must itself be an object.
                // Otherwise both fields fall through to (None, None).
                if (rootNode.ContainsKey("manufacturerData") && (rootNode["manufacturerData"] != null) && rootNode["manufacturerData"] is JsonObject)
                {
                    JsonObject mfrObj = rootNode["manufacturerData"].AsObject();
                    FSharpOption<string> rawMfr;
                    if ((mfrObj.ContainsKey("manufacturer") && (mfrObj["manufacturer"] != null)))
                    {
                        string trimmed = mfrObj["manufacturer"].GetValue<string>().Trim();
                        rawMfr = string.IsNullOrWhiteSpace(trimmed) ? null : FSharpOption<string>.Some(trimmed);
                    }
                    else
                    {
                        rawMfr = null;
                    }
                    FSharpOption<string> mfrModel;
                    if ((mfrObj.ContainsKey("model") && (mfrObj["model"] != null)))
                    {
                        string trimmed = mfrObj["model"].GetValue<string>().Trim();
                        mfrModel = string.IsNullOrWhiteSpace(trimmed) ? null : FSharpOption<string>.Some(trimmed);
                    }
                    else
                    {
                        mfrModel = null;
                    }
                    return new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>>(rawMfr, mfrModel);
                }
            }
            return new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>>(null, null);
        }
        catch (Exception)
        {
            return new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>>(null, null);
        }
    }

    // Normalize raw strings from metadata.json into display names.
    internal static string NormalizeManufacturer(string rawMfr)
    {
        // Matching uses the trimmed, lower-cased input, so " KUKA " maps to "KUKA". An unlisted
        // value such as " Acme " comes back trimmed but with its case kept, as "Acme". rawMfr must
        // be non-null, since Trim is called on it directly.
        string __arg00 = rawMfr.Trim().ToLowerInvariant();
        if (string.Equals(__arg00, "abb"))
        {
            return "ABB";
        }
        else
        {
            if (string.Equals(__arg00, "fanuc"))
            {
                return "FANUC";
            }
            else
            {
                if (string.Equals(__arg00, "yaskawa"))
                {
                    return "Yaskawa";
                }
                else
                {
                    if (string.Equals(__arg00, "yaskawa-motoman"))
                    {
                        return "Yaskawa Motoman";
                    }
                    else
                    {
                        if (string.Equals(__arg00, "kuka"))
                        {
                            return "KUKA";
                        }
                        else
                        {
                            if (string.Equals(__arg00, "universal-robots"))
                            {
                                return "Universal Robots";
                            }
                            else
                            {
                                if (string.Equals(__arg00, "hyundai-robotics"))
                                {
                                    return "HD Hyundai Robotics";
                                }
                                else
                                {
                                    return rawMfr.Trim();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true when any character satisfies the CharFilters.Instance predicate. A null string
    /// counts as having none.
    /// </summary>
    internal static bool HasDisallowedCharacters(string s)
    {
        if (s != null)
        {
            return SeqModule.Exists<char>(CharFilters.Instance, s);
        }
        else
        {
            return false;
        }
    }

    // Returns true if id appears in xs1.
    internal static bool ListHasIdentifier<TElement>(string id, TElement e, FSharpList<string> xs1)
    {
        // Walks the F# list by hand: a node whose TailOrNull is null is the empty list, which ends
        // the search with false. Comparison is ordinal and case-sensitive via string.Equals.
        while (true)
        {
            if (!(xs1.TailOrNull is FSharpList<string>))
            {
                return false;
            }
            else
            {
                FSharpList<string> fSharpList = xs1;
                FSharpList<string> tailOrNull = fSharpList.TailOrNull;
                string headOrDefault = fSharpList.HeadOrDefault;
                if (string.Equals(id, headOrDefault))
                {
                    return true;
                }
                else
                {
                    xs1 = tailOrNull;
                    continue;
                }
            }
        }
    }

    // Returns true if cid appears in xs1.
    internal static bool ListHasConceptId<TElement>(string cid, TElement e, FSharpList<string> xs1)
    {
        // Same hand-written list walk as ListHasIdentifier: it stops with false at the empty node
        // and returns true on the first ordinal match.
        while (true)
        {
            if (!(xs1.TailOrNull is FSharpList<string>))
            {
                return false;
            }
            else
            {
                FSharpList<string> fSharpList = xs1;
                FSharpList<string> tailOrNull = fSharpList.TailOrNull;
                string headOrDefault = fSharpList.HeadOrDefault;
                if (string.Equals(cid, headOrDefault))
                {
                    return true;
                }
                else
                {
                    xs1 = tailOrNull;
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Expects matchValue to be Ok, because ResultValue is read without checking Tag. The caller
    /// buildLib3dEquipmentAasx checks it first. The third tuple item is always ds2V2Source, passed
    /// through unchanged.
    /// </summary>
    internal static FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>> RebuildPackageWithSubmodels(string cleanId, string ds2V2Source, string resolvedSysName, FSharpOption<string> mfrRawOpt, FSharpOption<string> mfrModelOpt, string labelOrId, string categoryOrDefault, byte[] midBytes, FSharpResult<FSharpMap<string, byte[]>, global::System.Tuple<string, string>> matchValue, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        FSharpMap<string, byte[]> inflated = matchValue.ResultValue;
        FSharpOption<JsonObject> dataOpt;
        FSharpOption<byte[]> bind = MapModule.TryFind<string, byte[]>("aasx/data.json", inflated);
        // A missing or unparseable data.json is not an error here. The else branch at the end
        // returns midBytes untouched, hashed the same way.
        if (bind != null)
        {
            dataOpt = parseSafeJsonObj(bind.Value);
        }
        else
        {
            dataOpt = null;
        }
        if (dataOpt != null)
        {
            JsonObject dataDoc = dataOpt.Value;
            // Each metadata step runs only when its key holds a JSON array, so a package with
            // shells but no submodels still gets its shell metadata.
            if ((dataDoc.ContainsKey("assetAdministrationShells") && dataDoc["assetAdministrationShells"] != null))
            {
                JsonNode assetAdministrationShells = dataDoc["assetAdministrationShells"];
                if (assetAdministrationShells is JsonArray)
                {
                    ApplyEquipmentShellMetadata(cleanId, dataDoc, null);
                }
            }
            if ((dataDoc.ContainsKey("submodels") && dataDoc["submodels"] != null))
            {
                JsonNode submodels = dataDoc["submodels"];
                if (submodels is JsonArray)
                {
                    ApplyEquipmentSubmodelMetadata(cleanId, resolvedSysName, mfrRawOpt, mfrModelOpt, labelOrId, categoryOrDefault, dataDoc, null);
                }
            }
            // The edited dataDoc is written back over the inflated entries with no extra files.
            // The hash is then taken over these final bytes, so it matches exactly what is
            // returned.
            byte[] finalData = finalizeModifiedAasxWorkingFiles(inflated, dataDoc, ListModule.Empty<global::System.Tuple<string, byte[]>>());
            return FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>>.NewOk(new global::System.Tuple<byte[], string, string>(finalData, "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(finalData)).ToLowerInvariant(), ds2V2Source));
        }
        else
        {
            return FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>>.NewOk(new global::System.Tuple<byte[], string, string>(midBytes, "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(midBytes)).ToLowerInvariant(), ds2V2Source));
        }
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
    public static FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>> buildLib3dEquipmentAasx(string assetId, string label, string category, FSharpOption<string> ds2SourceOpt, FSharpOption<string> metadataJsonOpt, FSharpOption<byte[]> glbBytesOpt)
    {
        string idTrim;
        // A null or blank assetId becomes "equipment". That id is used for assetTypeId, the .aasx
        // file name and the GLB path.
        if (string.IsNullOrWhiteSpace(assetId))
        {
            idTrim = "equipment";
        }
        else
        {
            idTrim = assetId.Trim();
        }
        string cleanId0 = idTrim;
        string idShortSafe;
        // The id is split on '-', '_', space and '.', empty pieces are dropped, and each piece is
        // passed with its index through IntStringCombiner. The results are then joined and
        // stripped to [A-Za-z0-9_].
        string[] pcs = ArrayModule.MapIndexed<string, string>(IntStringCombiner.Instance, cleanId0.Split(new char[] { '-', '_', ' ', '.' }, StringSplitOptions.RemoveEmptyEntries));
        string raw = StringModule.Concat("", pcs);
        string clean = Regex.Replace(raw, "[^A-Za-z0-9_]", "");
        string idShortSafe0;
        // An idShort must not be empty or start with a digit. For example, the id "--" splits into
        // no pieces, so clean is "" and the "Equip_" plus makeScopedIdShort fallback is used.
        if (string.IsNullOrWhiteSpace(clean) || char.IsDigit(clean[0]))
        {
            idShortSafe0 = "Equip_" + AasType2Model.makeScopedIdShort("Sys", cleanId0);
        }
        else
        {
            idShortSafe0 = clean;
        }
        idShortSafe = idShortSafe0;
        FSharpList<global::System.Tuple<string, string, string, double, double, double, JsonObject, global::System.Tuple<FSharpOption<JsonObject>>>> markers;
        // Markers are parsed only from non-blank metadata. They feed both DS2 generation and the
        // twin-binding metadata below.
        if (metadataJsonOpt != null && !string.IsNullOrWhiteSpace(metadataJsonOpt.Value))
        {
            string mptr = metadataJsonOpt.Value;
            markers = ParseMarkersFromMetadata(mptr, null);
        }
        else
        {
            markers = ListModule.Empty<global::System.Tuple<string, string, string, double, double, double, JsonObject, global::System.Tuple<FSharpOption<JsonObject>>>>();
        }
        global::System.Tuple<string, bool> ds2Info;
        // Supplied DS2 source goes through migration, which reports whether it was generated.
        // Without it, library source is built from scratch and the flag is set to true directly.
        if (ds2SourceOpt != null && !string.IsNullOrWhiteSpace(ds2SourceOpt.Value))
        {
            ds2Info = MigrateOrGenerateDs2Source(label, cleanId0, idShortSafe, markers, ds2SourceOpt.Value, null);
        }
        else
        {
            ds2Info = new global::System.Tuple<string, bool>(BuildEquipmentLibrarySource(label, cleanId0, idShortSafe, markers, null), true);
        }
        string ds2V2Source = ds2Info.Item1;
        bool generatedImplicitly = ds2Info.Item2;
        string resolvedSysName;
        // The bound system is the first active system, else the first declared system, else
        // idShortSafe. A parse failure also falls back to idShortSafe, so a package is still
        // produced from DS2 source that cannot be parsed.
        try
        {
            Tuple<Melronor.Core.SdfDocument, FSharpList<Melronor.Core.Diagnostic>> parsed = Melronor.Core.CoreEngine.parseAndAnalyzeDs2(ds2V2Source);
            Melronor.Core.SdfDocument doc = parsed.Item1;
            FSharpOption<string> activeSystem = ListModule.TryHead<string>(doc.Project.ActiveSystems);
            FSharpOption<string> bindResult;
            if (activeSystem != null)
            {
                bindResult = activeSystem;
            }
            else
            {
                FSharpOption<Melronor.Core.SystemDecl> firstSystem = ListModule.TryHead<Melronor.Core.SystemDecl>(doc.Project.Systems);
                if (firstSystem != null)
                {
                    Melronor.Core.SystemDecl sys = firstSystem.Value;
                    bindResult = FSharpOption<string>.Some(sys.Name);
                }
                else
                {
                    bindResult = null;
                }
            }
            if (bindResult != null)
            {
                resolvedSysName = bindResult.Value;
            }
            else
            {
                resolvedSysName = idShortSafe;
            }
        }
        catch (Exception)
        {
            resolvedSysName = idShortSafe;
        }
        // The twin-binding object records the schema tag, the asset id and the resolved system. A
        // category is written only when non-blank, unlike categoryOrDefault further down.
        JsonObject twinObj = new JsonObject();
        twinObj["schema"] = JsonValue.Create("melronor-twin-binding/1");
        twinObj["assetTypeId"] = JsonValue.Create(cleanId0);
        twinObj["boundSystem"] = JsonValue.Create(resolvedSysName);
        if (!string.IsNullOrWhiteSpace(category))
        {
            twinObj["category"] = JsonValue.Create(category.Trim());
        }
        if (metadataJsonOpt != null && !string.IsNullOrWhiteSpace(metadataJsonOpt.Value))
        {
            string raw0 = metadataJsonOpt.Value;
            // Metadata that fails to parse, or is not a JSON object, leaves the binding without
            // those extras instead of failing the build.
            try
            {
                JsonNode parsedMeta = JsonNode.Parse(raw0);
                if (parsedMeta is JsonObject mObj)
                {
                    ApplyMetadataToTwinBinding(markers, generatedImplicitly, twinObj, mObj, null);
                }
            }
            catch (Exception)
            {
            }
        }
        // The binding is serialized in canonical form before being embedded in the studio package.
        string twinMetadata = TwinBinding.toCanonicalJsonString(twinObj);
        string aasxName = cleanId0 + ".aasx";
        // The package is named from the cleaned id, for example "robot-1.aasx", and carries the
        // DS2 source and the twin metadata.
        StudioAasxSaveResult saved = buildStudioSavePackageWithSdf(ds2V2Source, FSharpOption<string>.Some(aasxName), FSharpOption<string>.Some(twinMetadata), null, null, 10, null);
        // The entry path stays relative inside the zip, e.g. "aasx/files/3d/robot-1.glb". The
        // submodel reference below gets a leading "/".
        string glbPackagePath = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("aasx/files/3d/%s.glb")).Invoke(cleanId0);
        string glbModelType = "model/gltf-binary";
        string glbFormat = "GLB";
        string modelLabel;
        // Without a label, the 3D model label is just the id. Otherwise it is built from the "%s
        // (%s)" format with label and cleanId0.
        if (string.IsNullOrWhiteSpace(label))
        {
            modelLabel = cleanId0;
        }
        else
        {
            FSharpFunc<string, FSharpFunc<string, string>> labelFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, global::System.Tuple<string, string>>("%s (%s)"));
            modelLabel = FSharpFunc<string, string>.InvokeFast<string>(new ChainedStringFactory17(labelFormat), label, cleanId0);
        }
        FSharpOption<byte[]> glbOpt;
        // A GLB counts as present only when the option, its array and its length are all
        // non-empty. An empty array is treated like no model.
        if (glbBytesOpt != null && glbBytesOpt.Value != null && glbBytesOpt.Value.Length > 0)
        {
            glbOpt = FSharpOption<byte[]>.Some(glbBytesOpt.Value);
        }
        else
        {
            glbOpt = null;
        }
        FSharpResult<byte[], global::System.Tuple<string, string>> result;
        // With no GLB, the studio package bytes go forward unchanged. With one, a 3D-models
        // submodel is attached to the resolved system, together with the built-in thumbnail.png
        // and the GLB entry.
        if (glbOpt == null)
        {
            result = FSharpResult<byte[], global::System.Tuple<string, string>>.NewOk(saved.AasxBytes);
        }
        else
        {
            byte[] glbBytes = glbOpt.Value;
            result = addSubmodelToSystemInAasx(saved.AasxBytes, resolvedSysName, buildPureModels3dSubmodelJson(resolvedSysName, null, "/" + glbPackagePath, FSharpOption<string>.Some(glbModelType), FSharpOption<string>.Some(glbFormat), FSharpOption<string>.Some(modelLabel)), FSharpList<global::System.Tuple<string, byte[]>>.Cons(new global::System.Tuple<string, byte[]>("aasx/files/thumbnail.png", DsAasxThumbnail.bytes()), FSharpList<global::System.Tuple<string, byte[]>>.Cons(new global::System.Tuple<string, byte[]>(glbPackagePath, glbBytes), ListModule.Empty<global::System.Tuple<string, byte[]>>())));
        }
        global::System.Tuple<FSharpOption<string>, FSharpOption<string>> mfrInfo;
        // Manufacturer data is read again from the raw metadata string; ParseManufacturerData
        // handles its own parse failures.
        if (metadataJsonOpt != null && !string.IsNullOrWhiteSpace(metadataJsonOpt.Value))
        {
            mfrInfo = ParseManufacturerData(metadataJsonOpt.Value, null);
        }
        else
        {
            mfrInfo = new global::System.Tuple<FSharpOption<string>, FSharpOption<string>>((FSharpOption<string>)null, (FSharpOption<string>)null);
        }
        FSharpOption<string> rawMfrOpt = mfrInfo.Item1;
        FSharpOption<string> mfrModelOpt = mfrInfo.Item2;
        string labelOrId;
        if (string.IsNullOrWhiteSpace(label))
        {
            labelOrId = cleanId0;
        }
        else
        {
            labelOrId = label.Trim();
        }
        string categoryOrDefault;
        // Submodel metadata always receives a category, falling back to "general" when none is
        // given.
        if (string.IsNullOrWhiteSpace(category))
        {
            categoryOrDefault = "general";
        }
        else
        {
            categoryOrDefault = category.Trim();
        }
        FSharpResult<byte[], global::System.Tuple<string, string>> midResult = result;
        // In FSharpResult a nonzero Tag marks Error, which is returned as is. Zip reading is a
        // second failure point before the rebuild.
        if (midResult.Tag != 0)
        {
            return FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>>.NewError(midResult.ErrorValue);
        }
        else
        {
            byte[] midBytes = midResult.ResultValue;
            FSharpResult<FSharpMap<string, byte[]>, global::System.Tuple<string, string>> matchValue = readBoundedZipEntries(midBytes);
            if (matchValue.Tag != 0)
            {
                return FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>>.NewError(matchValue.ErrorValue);
            }
            else
            {
                return RebuildPackageWithSubmodels(cleanId0, ds2V2Source, resolvedSysName, rawMfrOpt, mfrModelOpt, labelOrId, categoryOrDefault, midBytes, matchValue, null);
            }
        }
    }

    /// <summary>
    /// Reads four bytes starting at index at as a big-endian unsigned value. For example, 00 00 01
    /// 00 gives 256. The caller must ensure that at + 3 is inside the array.
    /// </summary>
    internal static uint ReadUInt32BigEndian(byte[] bytes, int at)
    {
        return (uint)bytes[at] << 24 | (uint)bytes[at + 1] << 16 | (uint)bytes[at + 2] << 8 | (uint)bytes[at + 3];
    }

    internal static bool IsBoundedPngImage(byte[] bytes)
    {
        // 33 bytes is the least that holds the 8-byte signature, the 8-byte IHDR length and type,
        // 13 bytes of IHDR data and a 4-byte CRC. The upper limit is 4 MiB.
        if ((bytes != null && bytes.Length >= 33) && bytes.Length <= 4194304)
        {
            ReadOnlySpan<byte> signature = bytes.AsSpan(0, 8);
            // The signature check is followed by the IHDR chunk header that must come first in a
            // PNG. Only then are width and height read from offsets 16 and 20.
            if (signature.SequenceEqual(new byte[8] { 137, 80, 78, 71, 13, 10, 26, 10 }))
            {
                ReadOnlySpan<byte> ihdrHeader = bytes.AsSpan(8, 8);
                if (ihdrHeader.SequenceEqual(new byte[8] { 0, 0, 0, 13, 73, 72, 68, 82 }))
                {
                    uint width = ReadUInt32BigEndian(bytes, 16);
                    uint height = ReadUInt32BigEndian(bytes, 20);
                    // Both dimensions must be between 32 and 2048 inclusive. So a 16x16 or a
                    // 4096x64 image is rejected even if it is a valid PNG.
                    return (width >= 32U && width <= 2048U) && height >= 32U && height <= 2048U;
                }
            }
        }
        return false;
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
    public static FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>> buildLib3dEquipmentAasxWithThumbnail(string assetId, string label, string category, FSharpOption<string> ds2SourceOpt, FSharpOption<string> metadataJsonOpt, FSharpOption<byte[]> glbBytesOpt, FSharpOption<byte[]> thumbnailBytesOpt)
    {
        // A supplied thumbnail is checked before any building starts, so a bad image fails fast.
        // With no thumbnail, the build continues and AttachEquipmentThumbnail receives None.
        if (thumbnailBytesOpt != null)
        {
            byte[] thumbB = thumbnailBytesOpt.Value;
            if (!IsBoundedPngImage(thumbB))
            {
                return FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("AAS-E422_INVALID_EQUIPMENT_THUMBNAIL", "Equipment thumbnail must be a bounded PNG image."));
            }
        }
        // The base package is built in full first. Its zip is then reopened so the thumbnail can
        // be attached against the final data.json.
        FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>> baseResult = buildLib3dEquipmentAasx(assetId, label, category, ds2SourceOpt, metadataJsonOpt, glbBytesOpt);
        if (baseResult.Tag != 0)
        {
            return FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>>.NewError(baseResult.ErrorValue);
        }
        else
        {
            // Item3 of the base result is the DS2 source, which is passed on to
            // AttachEquipmentThumbnail together with the parsed entries.
            string v3Source = baseResult.ResultValue.Item3;
            byte[] packageBytes = baseResult.ResultValue.Item1;
            FSharpResult<FSharpMap<string, byte[]>, global::System.Tuple<string, string>> entriesRes = readBoundedZipEntries(packageBytes);
            if (entriesRes.Tag != 0)
            {
                return FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>>.NewError(entriesRes.ErrorValue);
            }
            else
            {
                FSharpMap<string, byte[]> result = entriesRes.ResultValue;
                FSharpOption<JsonObject> dataOpt;
                FSharpOption<byte[]> bind = MapModule.TryFind<string, byte[]>("aasx/data.json", result);
                if (bind != null)
                {
                    dataOpt = parseSafeJsonObj(bind.Value);
                }
                else
                {
                    dataOpt = null;
                }
                // Unlike RebuildPackageWithSubmodels, a missing or unparseable data.json here is
                // reported as an invalid-package error rather than passed through.
                if (dataOpt != null)
                {
                    return AttachEquipmentThumbnail(thumbnailBytesOpt, v3Source, result, dataOpt, null);
                }
                else
                {
                    return FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("AAS-E422_INVALID_AASX_PACKAGE", "Library environment JSON is missing."));
                }
            }
        }
    }
}
