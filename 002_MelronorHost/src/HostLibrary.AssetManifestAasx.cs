/*
 * Builds JSON payloads for a public asset library: a motion profile marked available with selected
 * facts copied from a source document, an asset manifest whose catalog fields depend on the
 * requested view, and a download descriptor for either an AASX package or ds2 v2 text. Each method
 * writes into a JsonObject it is given or creates one. Source nodes are deep-cloned before being
 * attached, because a System.Text.Json node can belong to only one parent. BuildDownloadDescriptor
 * unpacks the package bytes, hash and source text from an already-successful result and hands the
 * AASX case to WriteAasxEntry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using System.Xml.Linq;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostLibrary
    {
        /// <summary>
        /// Sets profile to AVAILABLE, rebuilds its sourceFacts from document, and records a clone
        /// of descriptor under provenance.motionProfile.
        /// </summary>
        internal static void ApplyMotionProfile(JsonObject provenance, JsonObject profile, JsonNode descriptor, JsonNode document, Unit unitVar)
        {
            profile["status"] = JsonValue.Create("AVAILABLE");
            // The returned bool is discarded, so a profile without a reason is handled the same
            // way, and no reason stays beside the AVAILABLE status.
            bool _ = profile.Remove("reason");
            var sourceFacts = new JsonObject();
            FSharpList<string> scanP_1 = ListModule.OfArray(new[]
                                           {
                                             "installationMode",
                                             "floorBasis"
                                           });
            // Walks the F# list by taking HeadOrDefault and then TailOrNull until it is empty.
            // Only string values are copied, so a number or null under installationMode or
            // floorBasis is dropped.
            while (!scanP_1.IsEmpty)
            {
                string key0 = scanP_1.HeadOrDefault;
                if
                (
                  document[key0] is not null
                  &&
                    document[key0].GetValueKind() == JsonValueKind.String
                )
                {
                    // The clone is required because assigning the node that already sits in
                    // document would fail, since the node already has a parent.
                    sourceFacts[key0] = document[key0].DeepClone();
                }
                else
                {
                }
                scanP_1 = scanP_1.TailOrNull;
            }
            // floorDatumY is copied only when it is a finite number. NaN and the infinities are
            // left out, and so is a numeric string such as "1.5".
            if
            (
              document["floorDatumY"] is not null
              &&
                document["floorDatumY"].GetValueKind() == JsonValueKind.Number
              &&
                Double.IsFinite(document["floorDatumY"].GetValue<double>())
            )
            {
                sourceFacts["floorDatumY"] = document["floorDatumY"].DeepClone();
            }
            else
            {
            }
            // A fresh object replaces any earlier sourceFacts, so facts that are absent from this
            // document do not survive from a previous call.
            profile["sourceFacts"] = sourceFacts;
            provenance["motionProfile"] = descriptor.DeepClone();
            return;
        }
        /// <summary>
        /// Writes fixed header fields and then copies catalog fields. Only the exact,
        /// case-sensitive view "summary" leaves out ds2. "kinematics", "full", "Summary" or any
        /// other string includes it.
        /// </summary>
        internal static void FillAssetManifest(string resolvedView, string id, JsonObject catalogItem, JsonObject result, Unit unitVar)
        {
            result["schema"] = JsonValue.Create("melronor-public-library-asset/1");
            result["scope"] = JsonValue.Create("DISPLAY_PREVIEW");
            result["physicalExecution"] = JsonValue.Create("NOT_RUN");
            result["view"] = JsonValue.Create(resolvedView);
            result["availableViews"] = new JsonArray(JsonValue.Create("summary"),
                                         JsonValue.Create("kinematics"),
                                         JsonValue.Create("full"));
            result["id"] = JsonValue.Create(id);
            FSharpList<string> l_1 = (string.Equals(resolvedView, "summary")
                                       ?
                                         ListModule.OfArray(new[]
                                           {
                                             "asset_type_id",
                                             "label",
                                             "category",
                                             "release_version",
                                             "sdk_version",
                                             "package_id",
                                             "source_sha256",
                                             "delivery_sha256"
                                           })
                                       :
                                         ListModule.OfArray(new[]
                                           {
                                             "asset_type_id",
                                             "label",
                                             "category",
                                             "release_version",
                                             "sdk_version",
                                             "package_id",
                                             "source_sha256",
                                             "delivery_sha256",
                                             "ds2"
                                           }));
            FSharpList<string> scanP_1 = l_1;
            while (!scanP_1.IsEmpty)
            {
                string key0 = scanP_1.HeadOrDefault;
                // The indexer returns null both for a missing key and for an explicit JSON null,
                // so in both cases the field is omitted rather than written as null.
                if (catalogItem[key0] is not null)
                {
                    result[key0] = catalogItem[key0].DeepClone();
                }
                else
                {
                }
                scanP_1 = scanP_1.TailOrNull;
            }
            return;
        }
        /// <summary>
        /// Returns the trimmed string, or "" when the key is missing, its value is null, or the
        /// value is not a string (GetValue throws and the catch handles it). For example,
        /// {"label":"  Arm "} gives "Arm" and {"label":5} gives "".
        /// </summary>
        internal static string GetTrimmedString(JsonObject o, string k)
        {
            try
            {
                return o[k] is null ? "" : o[k].GetValue<string>().Trim();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        internal static void WriteAasxEntry(string id, string downloadPrefix, FSharpOption<byte[]> glbOpt, string ds2V2Source, string aasxShaHex, byte[] aasxBytes, JsonObject result, Unit unitVar)
        {
            // Accepts the hash with or without the 7-character "sha256:" prefix. For example,
            // "sha256:ab12" and "ab12" both give shaHex "ab12", so the sha256 field becomes
            // "sha256:ab12" and the url ends in "?v=ab12".
            string shaHex = aasxShaHex.StartsWith("sha256:",
                              StringComparison.Ordinal)
                             ? aasxShaHex.Substring(7)
                             : aasxShaHex;
            string contentHash = $"sha256:{shaHex}";
            string aasxRelativePath = $"aasx/models/{id}.aasx";
            result["format"] = JsonValue.Create("aasx");
            result["path"] = JsonValue.Create(aasxRelativePath);
            result["contentType"] = JsonValue.Create("application/aas+zip");
            // The bare hex serves as the version query, so the url changes whenever the package
            // content changes.
            result["url"] = JsonValue.Create($"{downloadPrefix}{aasxRelativePath}?v={shaHex}");
            result["bytes"] = JsonValue.Create((long)aasxBytes.Length);
            result["sha256"] = JsonValue.Create(contentHash);
            // The whole package is embedded as base64, which makes the field about four thirds the
            // size of aasxBytes.
            result["aasxBase64"] = JsonValue.Create(Convert.ToBase64String(aasxBytes));
            result["ds2V2Source"] = JsonValue.Create(ds2V2Source);
            bool hasGlb;
            int matchResult;
            // An F# None option is represented as null. hasGlb is therefore true only for Some of
            // a non-null, non-empty array.
            if (glbOpt is not null)
            {
                byte[] glbValue = glbOpt.Value;
                if (glbValue is not null)
                {
                    matchResult = (glbValue.Length > 0) ? 1 : 0;
                }
                else
                {
                    matchResult = 0;
                }
            }
            else
            {
                matchResult = 0;
            }
            hasGlb = matchResult != 0;
            if (hasGlb)
            {
                result["models3dSemanticId"] =
                  JsonValue.Create("https://admin-shell.io/idta/Models3D/1/0");
            }
            else
            {
            }
            result["twinInstancesSemanticId"] =
              JsonValue.Create("https://vendor.example/smt/SequenceControlData/1/0/TwinInstances");
            // The note matches the Models3D semantic id above, and mentions Models3D only when
            // that id was written.
            result["note"] = JsonValue.Create((hasGlb)
                                               ?
                                                 $"Lean IDTA v3.0.1 System AAS package (aasx/data.json) containing Nameplate (02006-3-0), SequenceControlData (TwinInstances SML), and Models3D (02026-1-0)."
                                               :
                                                 $"Lean IDTA v3.0.1 System AAS package (aasx/data.json) containing Nameplate (02006-3-0) and SequenceControlData (TwinInstances SML).");
            return;
        }
        /// <summary>
        /// Expects matchValue to be Ok: Item1 holds the AASX bytes, Item2 their hash and Item3 the
        /// ds2 source text. Every path returns Ok, so this method never produces the error case.
        /// </summary>
        internal static FSharpResult<JsonObject, Tuple<string, string>>
          BuildDownloadDescriptor(string rawFmt, bool inlineText, string id, string basePrefix, string downloadPrefix, FSharpOption<byte[]> glbOpt, FSharpResult<Tuple<byte[], string, string>, Tuple<string, string>> matchValue, Unit unitVar)
        {
            string v3Source = matchValue.ResultValue.Item3;
            string aasxShaHex = matchValue.ResultValue.Item2;
            byte[] aasxBytes = matchValue.ResultValue.Item1;
            JsonObject result = new JsonObject();
            result["schema"] = JsonValue.Create("lib3d-open-asset-download/1");
            result["scope"] = JsonValue.Create("DISPLAY_PREVIEW");
            result["physicalExecution"] = JsonValue.Create("NOT_RUN");
            result["id"] = JsonValue.Create(id);
            // The id is escaped for the query string, so "arm 1" becomes "?model=arm%201".
            result["viewerUrl"] =
              JsonValue.Create($"{basePrefix}?model={Uri.EscapeDataString(id)}");
            result["authenticationRequired"] = JsonValue.Create(false);
            // Only the exact string "aasx" selects the package. null, "AASX" and every other value
            // fall through to the ds2 v2 text download.
            if (string.Equals(rawFmt, "aasx"))
            {
                WriteAasxEntry(id, downloadPrefix, glbOpt, v3Source, aasxShaHex, aasxBytes,
                  result, null);
            }
            else
            {
                // Here the hash is computed from the UTF-8 bytes of the text itself, so bytes,
                // sha256 and the url version all describe exactly what is served. The hex is
                // lowercase, prefixed in the sha256 field and bare in the url.
                byte[] utf8 = Encoding.UTF8.GetBytes(v3Source);
                string sha = Convert.ToHexString(SHA256.HashData(utf8)).ToLowerInvariant();
                string path = $"dsl/models/{id}.v2.ds2";
                result["format"] = JsonValue.Create("ds2-v2");
                result["path"] = JsonValue.Create(path);
                result["contentType"] = JsonValue.Create("text/plain; charset=utf-8");
                result["url"] = JsonValue.Create($"{downloadPrefix}{path}?v={sha}");
                result["bytes"] = JsonValue.Create((long)utf8.Length);
                result["sha256"] = JsonValue.Create($"sha256:{sha}");
                result["note"] = JsonValue.Create("Canonical ds2 v2; single-system equipment control model.");
                // inlineText matters only in this branch. The AASX branch always embeds the
                // package as base64.
                if (inlineText)
                {
                    result["content"] = JsonValue.Create(v3Source);
                }
                else
                {
                }
            }
            return
              FSharpResult<JsonObject, Tuple<string, string>>
                .NewOk(result);
        }
    }
}
